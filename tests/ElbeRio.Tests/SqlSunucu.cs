/*
 * Supplies the shared database setup for the tests. The Sunucu instance is created and started
 * only on first use and is kept for the whole run. Each Hazirla call builds two new databases from
 * the same schema file, points Program.baglan at the company one, and then loads the test's rows.
 * Calistir reuses that connection string, so Hazirla must run first. Test parallelization is off
 * because all tests share these static fields.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using ElbeRio.SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElbeRio.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in once, on a free loopback port with a fresh data folder, and
    /// gives each test new company and settings databases made from src/Sema.sql.
    /// </summary>
    public static class SqlSunucu
    {
        private static readonly string Klasor = Path.Combine(Path.GetTempPath(), "ElbeRioTest" + Guid.NewGuid().ToString("N"));
        private static readonly Lazy<Sunucu> Sunucu = new Lazy<Sunucu>(() =>
        {
            var s = new Sunucu(Klasor, 0);
            s.Baslat();
            return s;
        });

        public static void Hazirla(string SirketVerisi = "", string TanimVerisi = "")
        {
            int port = Sunucu.Value.Port;
            // The 8-character suffix gives every call its own pair of database names, so earlier
            // tests' rows never leak in.
            string ek = Guid.NewGuid().ToString("N").Substring(0, 8);
            Program.SirketName = "SIRKET" + ek;
            Program.ObredexName = "OBREDEX" + ek;
            string sema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sema.sql");
            ElbeRio.SqlServer.Sunucu.DosyaCalistir(Klasor, Program.SirketName, sema);
            ElbeRio.SqlServer.Sunucu.DosyaCalistir(Klasor, Program.ObredexName, sema);
            Program.baglan.ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=" + Program.SirketName + ";User ID=sa;Password=x";
            // Replace rewrites every "TANIM" in the settings SQL, so "INSERT INTO TANIM" becomes
            // "INSERT INTO OBREDEXab12cd34..TANIM". That text must not use the word anywhere else.
            Calistir(SirketVerisi + "\r\n" + TanimVerisi.Replace("TANIM", Program.ObredexName + "..TANIM"));
        }

        public static void Calistir(string Sql)
        {
            // Blank or whitespace-only SQL returns before any connection is opened.
            if (Sql.Trim() == "") return;
            using (var baglanti = new SqlConnection(Program.baglan.ConnectionString))
            {
                baglanti.Open();
                new SqlCommand(Sql, baglanti).ExecuteNonQuery();
            }
        }
    }
}
