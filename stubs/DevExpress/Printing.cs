// Stand-in for DevExpress printing types (DevExpress is not served by any registry here).
using System;
using System.Drawing.Printing;

namespace DevExpress.XtraPrinting
{
    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocumentEventArgs(PrintDocument PrintDocument)
        {
            this.PrintDocument = PrintDocument;
        }

        public PrintDocument PrintDocument { get; }
    }
}
