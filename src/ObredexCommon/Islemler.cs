namespace ObredexCommon
{
    public class Islemler
    {
        /// <summary>
        /// The application's name, used as the caption of the messages shown to the user.
        /// </summary>
        public static string ApplicationName = "ElbeRio";
    }
}
