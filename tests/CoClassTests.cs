using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace BrilaVia.Tests
{
	public class CoClassTests
	{
		// new BrilaViaForm() is bound by the runtime through the CoClass attribute; the interface's
		// GUID must be its default interface's, which is what the created object is asked for.
		[Theory]
		[InlineData(typeof(MMXVSToolWindow), typeof(MMXVSToolWindowClass), typeof(ITMMXVSToolWindow))]
		[InlineData(typeof(VSSourceIndexerForm), typeof(VSSourceIndexerFormClass), typeof(IVSSourceIndexerForm))]
		[InlineData(typeof(BrilaViaForm), typeof(BrilaViaFormClass), typeof(IBrilaViaForm))]
		[InlineData(typeof(MMXVSEditorCommands), typeof(MMXVSEditorCommandsClass), typeof(IMMXVSEditorCommands))]
		public void CoClassInterfaceLeadsToItsCoClassWithTheDefaultInterfaceGuid(Type coClassInterface, Type coClass, Type defaultInterface)
		{
			CoClassAttribute attribute = (CoClassAttribute)Attribute.GetCustomAttribute(coClassInterface, typeof(CoClassAttribute));

			Assert.Equal(coClass, attribute.CoClass);
			Assert.True(coClassInterface.IsAssignableFrom(coClass));
			Assert.Equal(defaultInterface.GUID, coClassInterface.GUID);
			Assert.True(defaultInterface.IsAssignableFrom(coClassInterface));
		}

		// The editor implements IMMXVSClient and hands it to BrilaViaForm.Connect as a COM interface pointer.
		[Fact]
		public void ConnectTakesTheEditorsClientAsAnInterfacePointer()
		{
			ParameterInfo client = typeof(BrilaViaForm).GetInterface(nameof(IBrilaViaForm)).GetMethod(nameof(IBrilaViaForm.Connect)).GetParameters().Single();

			Assert.Equal(typeof(IMMXVSClient), client.ParameterType);
			Assert.Equal(UnmanagedType.Interface, client.GetCustomAttribute<MarshalAsAttribute>().Value);
			Assert.True(typeof(IMMXVSClient).IsImport);
		}
	}
}
