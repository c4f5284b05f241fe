using System.Windows.Forms;

namespace ObredexCommon.Obredex.Editors
{
    /// <summary>
    /// Shows messages to the user in a modal box captioned with the application's name.
    /// </summary>
    public class Messages
    {
        private string _ApplicationName;

        public Messages(string ApplicationName)
        {
            _ApplicationName = ApplicationName;
        }

        /// <summary>
        /// Uyari true shows the text as a warning, false as information.
        /// </summary>
        public DialogResult Mesaj(string Metin, bool Uyari)
        {
            return MessageBox.Show(Metin, _ApplicationName, MessageBoxButtons.OK, Uyari ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }
    }
}
