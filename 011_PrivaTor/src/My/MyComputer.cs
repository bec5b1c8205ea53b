/*
 * Supplies the computer object for the PrivaTor.My namespace, exposing the inherited Computer
 * members unchanged, with its constructor hidden from the editor and from debugger stepping.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Devices;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace PrivaTor.My {
    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyComputer : Computer {

        [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
        public MyComputer() {
        }
    }
}
