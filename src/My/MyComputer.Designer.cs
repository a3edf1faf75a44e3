namespace OOControl.My
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    internal partial class MyComputer : Microsoft.VisualBasic.Devices.Computer
    {
        [System.Diagnostics.DebuggerHidden()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public MyComputer() : 
                base()
        {
        }
    }
}
