// The library's example: loads the session's parameters, prints them and the next invoice number,
// prints the latest invoice, and opens a window with the operation types and the two lookups.
//   Ornek.exe SERVER COMPANYDB SETTINGSDB USER PASSWORD [USERCODE]
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;

namespace ElbeRio.Ornek
{
    public static class Ornek
    {
        /// <summary>
        /// Windows Forms, and the DevExpress editors built on it, need the main thread in a
        /// single-threaded apartment before any control is created.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // The first five arguments are indexed directly, so a run with fewer than five ends
            // with IndexOutOfRangeException; only the user code is optional and defaults to an
            // empty string.
            Program.ServerName = args[0];
            Program.SirketName = args[1];
            Program.ObredexName = args[2];
            Program.SqlUser = args[3];
            Program.SqlPassword = args[4];
            Program.KULKOD = args.Length > 5 ? args[5] : "";
            Program.baglan.ConnectionString = "Data Source=" + Program.ServerName + ";Initial Catalog=" + Program.SirketName + ";User ID=" + Program.SqlUser + ";Password=" + Program.SqlPassword;

            var program = new Program();
            program.Parametreler();
            Console.WriteLine("FatFisRefNo=" + Program.ParamFatFisRefNo + " CarFisRefNo=" + Program.ParamCarFisRefNo + " StkFisRefNo=" + Program.ParamStkFisRefNo + " BanFisRefNo=" + Program.ParamBanFisRefNo);
            Console.WriteLine("CarKod=" + Program.ParamCarKod + " KasKod=" + Program.ParamKasKod + " PosKod=" + Program.ParamPosKod + " EvrOnTaki=" + Program.ParamEvrOnTaki + " EvrNo=" + Program.ParamEvrNo + " SatisFiyNo=" + Program.ParamSatisFiyNo);
            Console.WriteLine("Tarti=" + Program.ParamTartiTable.Rows.Count + " IslemTip=" + Program.ParamTblIslemtip.Rows.Count);

            Program.baglan.Open();
            Console.WriteLine("Fatura EtaRef=" + Program.EtaRef.Fatura(new SqlCommand { Connection = Program.baglan }, false));
            Program.baglan.Close();

            // The invoice one below ParamFatFisRefNo is taken as the latest: a value of 120 prints
            // invoice 119, and the next line reports the same number.
            program.FaturaYaz(Program.ParamFatFisRefNo - 1, "Yazici", false, 1, Program.YazdirBelge.Fatura);
            Console.WriteLine("Fatura " + (Program.ParamFatFisRefNo - 1) + " printed to spool/Yazici.txt");

            var form = new Form { Text = "ElbeRio", Width = 640, Height = 400 };
            var grid = new GridControl { Dock = DockStyle.Fill };
            var calisma = new LookUpEdit { Dock = DockStyle.Top };
            var mensei = new LookUpEdit { Dock = DockStyle.Top };
            // Windows Forms docks the last control in the collection first, so calisma takes the
            // top edge, mensei sits below it, and grid, listed first, fills what is left;
            // reordering this array changes the layout.
            form.Controls.AddRange(new Control[] { grid, mensei, calisma });
            program.Grid_doldur(grid, "SELECT ISLEMNO,ISLEMKOD,ISLEMACIKLAMA,ISLEMTIPI FROM ISLEMTIP ORDER BY ISLEMNO");
            program.CalismaKontrolu(calisma);
            program.mensei(mensei);
            Application.Run(form);
        }
    }
}
