/*
 * Tests Program's database work against fresh databases from SqlSunucu.Hazirla. The areas covered
 * are parameter loading, grid filling, reference-number allocation, stock balance recalculation
 * and invoice printing. Each test first seeds rows, then calls a Program method on an instance. It
 * then checks either Program's static fields or rows queried back. Most tests also check that
 * Program.baglan is closed afterwards, including when a query fails.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using Xunit;

namespace ElbeRio.Tests
{
    public class VeritabaniTestleri
    {
        /// <summary>
        /// The methods are called on an instance, but their results land in Program's static
        /// fields, which persist between tests.
        /// </summary>
        private readonly Program program = new Program();

        [Fact]
        public void Parametreler_ReferanslariTartiIslemTipVeTanimiYukler()
        {
            // FATFIS tops out at 41 and CARFIS at 3. Both barcode rows and both operation types
            // are inserted out of the order the assertions expect.
            SqlSunucu.Hazirla(
                "INSERT INTO FATFIS (FATFISREFNO) VALUES (41) INSERT INTO FATFIS (FATFISREFNO) VALUES (7) INSERT INTO CARFIS VALUES (3)\r\n" +
                "INSERT INTO BARKODBOY VALUES (1001,'Terazi','27',5,5) INSERT INTO BARKODBOY VALUES (1000,'Normal','',13,0)\r\n" +
                "INSERT INTO ISLEMTIP VALUES (2,'IADE','İade',2) INSERT INTO ISLEMTIP VALUES (1,'SATIS','Satış',1)",
                "INSERT INTO TANIM (TANKULKOD,TANCARKOD,TANKASKOD,TANPOSKOD,TANFATONTAKI,TANFATNO,TANFATHANEBOY,TANFATTIP,TANSATFIYNO) VALUES ('K1','C001','KASA1','POS1','ABC',12,9,5,2)");
            // Selects the TANIM row whose TANKULKOD is K1.
            Program.KULKOD = "K1";
            // These static tables are cleared so rows from earlier tests cannot add to the counts.
            Program.ParamTartiTable.Clear();
            Program.ParamTblIslemtip.Clear();
            program.Parametreler();

            // Each value is one above the table's largest: 41+1=42 and 3+1=4. The empty stock and
            // bank tables give 1.
            Assert.Equal(new[] { 42, 4, 1, 1 }, new[] { Program.ParamFatFisRefNo, Program.ParamCarFisRefNo, Program.ParamStkFisRefNo, Program.ParamBanFisRefNo });
            // Only the 1001 row is expected in the scale table; the 1000 row is left out.
            Assert.Equal(1001, Program.ParamTartiTable.Rows.Cast<DataRow>().Single()["BARBOYNO"]);
            // Rows come back as SATIS then IADE, the reverse of insert order.
            Assert.Equal(new object[] { "SATIS", "IADE" }, Program.ParamTblIslemtip.Rows.Cast<DataRow>().Select(r => r["ISLEMKOD"]));
            Assert.Equal(new object[] { "C001", "KASA1", "POS1", "ABC", 12, 9, 5, 2 }, new object[] { Program.ParamCarKod, Program.ParamKasKod, Program.ParamPosKod, Program.ParamEvrOnTaki, Program.ParamEvrNo, Program.ParamEvrHaneBoy, Program.ParamFatFisTip, Program.ParamSatisFiyNo });
            Assert.Equal(ConnectionState.Closed, Program.baglan.State);

            // A settings database without TANIM stops the load with its error and closes the connection.
            Program.ObredexName = "YOK" + Program.ObredexName;
            Assert.Throws<SqlException>(() => program.Parametreler());
            Assert.Equal(ConnectionState.Closed, Program.baglan.State);
        }

        [Fact]
        public void Parametreler_TanimiOlmayanKullanici_DegerleriSifirlarVeUyarir()
        {
            // Only user K1 has a TANIM row, so K2 below finds none.
            SqlSunucu.Hazirla("", "INSERT INTO TANIM (TANKULKOD,TANCARKOD,TANFATNO) VALUES ('K1','C001',12)");
            Program.KULKOD = "K2";
            // Non-default values are set first so the test can show they are reset.
            Program.ParamCarKod = "ESKI";
            Program.ParamEvrNo = 5;
            string kutu = null;
            // Parametreler shows a modal message box. This Windows Forms timer ticks inside that
            // box's message loop, records its caption and closes it. Without it the call would
            // never return.
            var zamanlayici = new Timer { Interval = 200 };
            zamanlayici.Tick += (s, e) =>
            {
                // A copy is enumerated because closing a form changes Application.OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    kutu = f.Text;
                    f.Close();
                }
            };
            zamanlayici.Start();
            program.Parametreler();
            zamanlayici.Stop();

            Assert.Equal(ObredexCommon.Islemler.ApplicationName, kutu);
            Assert.Equal("", Program.ParamCarKod);
            Assert.Equal(0, Program.ParamEvrNo);
            // FATFIS is empty here, so the reference number starts at 1.
            Assert.Equal(1, Program.ParamFatFisRefNo);
        }

        [Fact]
        public void GridDoldur_SatirlariBaglar_HataliSorguBaglantiyiKapatir()
        {
            SqlSunucu.Hazirla("INSERT INTO ISLEMTIP VALUES (1,'SATIS','Satış',1) INSERT INTO ISLEMTIP VALUES (2,'IADE','İade',2)");
            var grid = new GridControl();
            // TOP 1 with descending ISLEMNO leaves only the IADE row.
            program.Grid_doldur(grid, "SELECT TOP 1 ISLEMKOD,ISLEMACIKLAMA FROM ISLEMTIP WITH(NOLOCK) ORDER BY ISLEMNO DESC");
            var satir = ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "IADE", "İade" }, satir.ItemArray);

            // A query on a missing table must throw and still leave the connection closed.
            Assert.Throws<SqlException>(() => program.Grid_doldur(grid, "SELECT * FROM OLMAYANTABLO"));
            Assert.Equal(ConnectionState.Closed, Program.baglan.State);
        }

        [Fact]
        public void EtaRef_HerBelgeKendiTablosuVeModulu_BuyukOlaniVerir()
        {
            SqlSunucu.Hazirla();
            var komut = new SqlCommand { Connection = Program.baglan };
            System.Func<SqlCommand, bool, int>[] yontemler = { Program.EtaRef.StokFis, Program.EtaRef.CariFis, Program.EtaRef.Fatura, Program.EtaRef.Irsaliye, Program.EtaRef.Muhasebe, Program.EtaRef.KasaFis, Program.EtaRef.BankaFis };
            // The test opens the shared connection itself before the EtaRef calls and closes it at
            // the end.
            Program.baglan.Open();
            // With every table and HARREFNO empty, each method returns 1.
            Assert.All(yontemler, y => Assert.Equal(1, y(komut, false)));

            // Module numbers 1, 2, 3, 6, 4, 38, 39: odd places get a stored number above the table's.
            SqlSunucu.Calistir(
                "INSERT INTO STKFIS VALUES (10) INSERT INTO CARFIS VALUES (20) INSERT INTO FATFIS (FATFISREFNO) VALUES (30) INSERT INTO IRSFIS VALUES (40)\r\n" +
                "INSERT INTO MUHFIS VALUES (50) INSERT INTO KASAFIS VALUES (60) INSERT INTO BANKAFIS VALUES (70)\r\n" +
                "INSERT INTO HARREFNO VALUES (1,5) INSERT INTO HARREFNO VALUES (2,25) INSERT INTO HARREFNO VALUES (3,8) INSERT INTO HARREFNO VALUES (6,45)\r\n" +
                "INSERT INTO HARREFNO VALUES (4,9) INSERT INTO HARREFNO VALUES (38,65) INSERT INTO HARREFNO VALUES (39,3)");
            // Each result is the larger of table maximum + 1 and the stored number. For example,
            // StokFis gives max(10+1, 5) = 11 and CariFis gives max(20+1, 25) = 25.
            Assert.Equal(new[] { 11, 25, 31, 45, 51, 65, 71 }, yontemler.Select(y => y(komut, false)));
            Program.baglan.Close();
        }
    

        [Fact]
        public void MizanDegerleriStok_KartVeDepoBakiyeleriHerMiktarTipini_BaskaKartaDokunmaz()
        {
            // S2 has a balance of 99 and no movements; it must stay unchanged.
            SqlSunucu.Hazirla(
                "INSERT INTO STKKART (STKKOD) VALUES ('S1') INSERT INTO STKKART (STKKOD,STKBAKIYE) VALUES ('S2',99)\r\n" +
                "INSERT INTO STKHAR (STKHARSTKKOD,STKHARTAR,STKHARGCFLAG,STKHARANADEPO,STKHARMIKTAR,STKHARMIKTAR2) VALUES ('S1','2026-11-03',1,'D1',10,4)\r\n" +
                "INSERT INTO STKHAR (STKHARSTKKOD,STKHARTAR,STKHARGCFLAG,STKHARANADEPO,STKHARMIKTAR,STKHARMIKTAR2) VALUES ('S1','2026-12-01',2,'D1',3,1)");
            // Stok only builds SQL text, so the test runs it against the database.
            SqlSunucu.Calistir(Program.MizanDegerleri.Stok("S1"));

            // Formats each row's first three columns as "code int int" for easy comparison.
            System.Func<string, string[]> satirlar = sorgu =>
            {
                var tablo = new DataTable();
                new SqlDataAdapter(sorgu, Program.baglan.ConnectionString).Fill(tablo);
                return tablo.Rows.Cast<DataRow>().Select(r => r[0] + " " + System.Convert.ToInt32(r[1]) + " " + System.Convert.ToInt32(r[2])).ToArray();
            };
            // For S1, flag 1 brings in 10 and 4 and flag 2 takes out 3 and 1, giving 7 and 3.
            Assert.Equal(new[] { "S1 7 3", "S2 99 0" }, satirlar("SELECT STKKOD,STKBAKIYE,STKBAKIYE2 FROM STKKART ORDER BY STKKOD"));
            // The same totals are written per depot, under D1.
            Assert.Equal("D1 7 3", satirlar("SELECT DEPSTKDEPOKOD,DEPSTKBAKIYE,DEPSTKBAKIYE2 FROM DEPSTKKART WHERE DEPSTKSTKKOD='S1'").Single());
        }

        [Fact]
        public void FaturaYaz_BaslikVeSatirlariKopyaSayisiKadarYazar_IadeBasligi()
        {
            SqlSunucu.Hazirla(
                "INSERT INTO FATFIS VALUES (41,'A-000041','2026-12-01','C001',250) INSERT INTO FATFIS VALUES (42,'A-000042','2026-12-02','C002',9)\r\n" +
                "INSERT INTO FATHAR VALUES (41,2,'STK002',1,50,50) INSERT INTO FATHAR VALUES (41,1,'STK001',2,100,200) INSERT INTO FATHAR VALUES (42,1,'STK009',1,9,9)");
            // A unique printer name gives each run a new spool file.
            string yazici = "Yazici" + System.Guid.NewGuid().ToString("N");
            program.FaturaYaz(41, yazici, false, 2, Program.YazdirBelge.Fatura);
            // Output is read from spool/<printer>.txt under the current directory.
            string[] satirlar = System.IO.File.ReadAllLines(System.IO.Path.Combine(System.Environment.CurrentDirectory, "spool", yazici + ".txt"));
            Assert.Equal(2, satirlar.Count(s => s == "FATURA"));
            Assert.Equal(2, satirlar.Count(s => s.StartsWith("A-000041\t")));
            // Within each copy, lines are in line-number order, so STK001 comes before STK002,
            // repeated for two copies.
            Assert.Equal(new[] { "STK001", "STK002", "STK001", "STK002" }, satirlar.Where(s => s.StartsWith("STK")).Select(s => s.Split('\t')[0]));
            Assert.DoesNotContain(satirlar, s => s.Contains("42"));

            // Passing true makes the first printed line the return-invoice title.
            program.FaturaYaz(42, yazici + "I", true, 1, Program.YazdirBelge.Fatura);
            Assert.Equal("İADE FATURA", System.IO.File.ReadAllLines(System.IO.Path.Combine(System.Environment.CurrentDirectory, "spool", yazici + "I.txt"))[0]);
        }
    }
}
