/*
 * Supplies the application object for the PrivaTor.My namespace; it adds nothing to
 * ApplicationBase and is hidden from the editor's member lists.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace PrivaTor.My {
    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyApplication : ApplicationBase {
        [DebuggerNonUserCode]
        public MyApplication() {
        }
    }
}
