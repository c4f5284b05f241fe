// Stand-in for the client generated from the e-invoice integrator's web service, which can't be
// reached here. It answers from a plain data file of registered e-invoice users, GibKullanicilari.txt
// beside the program: one entry a line, "tax number;unit;alias", unit "PK" (mailbox) or "GB" (sender).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElbeRio.RcoEFat
{
    public class IntegrationServiceSoapClient
    {
        private static readonly string KullaniciDosyasi = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GibKullanicilari.txt");

        private readonly HashSet<string> _Oturumlar = new HashSet<string>();

        /// <summary>
        /// Hands out a new session ID; an empty user name is refused.
        /// </summary>
        public LoginResponse DGNLogin(string user, string password)
        {
            if (string.IsNullOrEmpty(user)) return new LoginResponse { Exception = new ServiceException { Description = "Kullanıcı adı boş olamaz." } };
            var oturum = Guid.NewGuid().ToString();
            _Oturumlar.Add(oturum);
            return new LoginResponse { SessionID = oturum };
        }

        /// <summary>
        /// Returns the tax number's entries in file order, none when it is not registered.
        /// </summary>
        public CheckGibUserResponse DGNCheckGibUser(string sessionId, GIBUser user)
        {
            if (sessionId == null || !_Oturumlar.Contains(sessionId)) return new CheckGibUserResponse { Exception = new ServiceException { Description = "Geçersiz oturum." } };
            var sonuc = File.ReadAllLines(KullaniciDosyasi)
                .Select(satir => satir.Split(';'))
                .Where(alan => alan.Length >= 2 && alan[0].Trim() == user.Identifier)
                .Select(alan => new GIBUserEntry { Identifier = alan[0].Trim(), Unit = alan[1].Trim(), Alias = alan.Length > 2 ? alan[2].Trim() : "" });
            return new CheckGibUserResponse { Result = sonuc.ToArray() };
        }
    }

    public class GIBUser
    {
        public string Identifier { get; set; }
    }

    public class GIBUserEntry
    {
        public string Identifier { get; set; }
        public string Unit { get; set; }
        public string Alias { get; set; }
    }

    public class ServiceException
    {
        public string Description { get; set; }
    }

    public class LoginResponse
    {
        public ServiceException Exception { get; set; }
        public string SessionID { get; set; }
    }

    public class CheckGibUserResponse
    {
        public ServiceException Exception { get; set; }
        public GIBUserEntry[] Result { get; set; }
    }
}
