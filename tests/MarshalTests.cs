/*
 * Checks that UnicodeStringHandle copies a string into native memory that a char pointer can read
 * back, and that disposing a marshal_context holding the handle clears the handle's private _ip
 * field.
 */
using System;
using System.Reflection;
using msclr.interop;
using Xunit;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Tests
{
    public class MarshalTests
    {
        [Fact]
        public unsafe void UnicodeStringHandle_PutsTheStringInNativeMemory_AndTheContextFreesIt()
        {
            char* text;
            var handle = new UnicodeStringHandle(&text, "Grüße");
            // new string(char*) reads up to a null character, so this also checks that the copy is
            // null-terminated. The non-ASCII letters check the UTF-16 copy.
            Assert.Equal("Grüße", new string(text));

            using (var context = new marshal_context())
            {
                context._clean_up_list.AddLast(handle);
                context._clean_up_list.AddLast(new NativeBuffer());
            }

            Assert.Equal(IntPtr.Zero, typeof(UnicodeStringHandle).GetField("_ip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handle));
        }
    }
}
