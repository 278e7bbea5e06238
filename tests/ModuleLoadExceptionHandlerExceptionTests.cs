/*
 * Serializes a ModuleLoadExceptionHandlerException into a SerializationInfo and rebuilds it
 * through its non-public serialization constructor. It then checks that the copy's ToString still
 * shows the message and both inner exceptions in their marked sections.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using ModuleLoading;
using Xunit;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Tests
{
    public class ModuleLoadExceptionHandlerExceptionTests
    {
        [Fact]
        public void ToString_ShowsPrimaryAndNestedSections_AlsoAfterSerialization()
        {
            var exception = new ModuleLoadExceptionHandlerException("Load failed", new InvalidOperationException("primary"), new ArgumentException("nested"));
            var info = new SerializationInfo(typeof(ModuleLoadExceptionHandlerException), new FormatterConverter());
            exception.GetObjectData(info, new StreamingContext());
            // Activator needs the NonPublic flag to reach the (SerializationInfo,
            // StreamingContext) constructor.
            var copy = (ModuleLoadExceptionHandlerException)Activator.CreateInstance(typeof(ModuleLoadExceptionHandlerException),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { info, new StreamingContext() }, null);

            string text = copy.ToString();
            // The text starts with a newline and uses "\n" line breaks. The primary section comes
            // first, and the nested section ends the text.
            Assert.StartsWith("\nModuleLoading.ModuleLoadExceptionHandlerException: Load failed\n--- Start of primary exception ---\nSystem.InvalidOperationException: primary\n--- End of primary exception ---\n", text);
            Assert.EndsWith("--- Start of nested exception ---\nSystem.ArgumentException: nested\n--- End of nested exception ---\n", text);
        }
    }
}
