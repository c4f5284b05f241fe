/*
 * Holds the application's shared state in static fields, along with the helpers that fill and use
 * it. Parametreler loads reference numbers, lookup tables and the TANIM row for KULKOD into the
 * Param fields. It uses the single static connection baglan, which each database helper here
 * closes, reopens and closes again. EtaRef computes next reference numbers on a command the caller
 * supplies. MizanDegerleri only returns SQL batches that rebuild the summary rows and totals for
 * one code. EFaturaKontrol checks a VergiNo against a SOAP service, and the remaining methods fill
 * DevExpress lookups, rewrite decimal commas, map a number to a rate and print an invoice report.
 */
using ObredexCommon.Obredex.Editors;
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using ElbeRio.RcoEFat;

namespace ElbeRio
{
    /// <summary>
    /// Instances carry only the message helper used by Parametreler and the copy count used by
    /// FaturaYaz. Every other field is static, so it is shared by all instances and all callers in
    /// the process.
    /// </summary>
    public class Program
    {
        public static bool EFatura = true;
        public static bool EArsiv = true;
        /// <summary>
        /// Created in the constructor with the shared application name. Parametreler shows its
        /// prompts through it, so Parametreler must run on an instance built through that
        /// constructor.
        /// </summary>
        private Messages Msg;
        public static string SirketName;
        /// <summary>
        /// Database name written in front of ..TANIM in Parametreler. The TANIM settings row is
        /// therefore read from that database, while the other queries run in the connection's own
        /// database.
        /// </summary>
        public static string ObredexName = "";
        public static string ServerName = "";
        public static string SqlUser = "";
        public static string SqlPassword = "";
        public static string Master = "";

        public static string AnaServerName = "";
        public static string AnaSqlPassword = "";
        public static string AnaSqlUser = "";
        public static string AnaObredexName = "";

        public static string OKC = "";

        /// <summary>
        /// KULKOD selects the TANIM row in Parametreler, so it has to be set before that call. A
        /// null KULKOD is sent as an empty string, which then matches only a row whose TANKULKOD is
        /// empty.
        /// </summary>
        public static string KULKOD, KULADI, KULDEPARTMAN;
        public static int KULSEVNO;


        public static string ParamIp = "192.168.100.133";
        public static string ParamPort, ParamTeraziPort;
        /// <summary>
        /// Filled from the matching TANIM row by Parametreler, each text trimmed of surrounding
        /// spaces.
        /// </summary>
        public static string ParamCalId, ParamCarKod, ParamKasKod, ParamKasKartKod, ParamKasAdi, ParamPosKod, ParamPosKartKod, ParamPosAdi;
        public static string ParamEvrOnTaki;
        /// <summary>
        /// ParamEvrOnTaki, ParamEvrNo and ParamEvrHaneBoy come from TANFATONTAKI, TANFATNO and
        /// TANFATHANEBOY. The ParamEEvr fields below come from the matching TANEFAT columns.
        /// </summary>
        public static int ParamEvrHaneBoy, ParamEvrNo;
        public static string ParamEEvrOnTaki;
        public static int ParamEEvrHaneBoy, ParamEEvrNo;
        /// <summary>
        /// The four RefNo fields receive MAX + 1 of the matching document tables each time
        /// Parametreler runs. Reading the number does not hold it, so they are only a snapshot. The
        /// four type fields come from the TANIM row.
        /// </summary>
        public static int ParamFatFisRefNo, ParamBanFisRefNo, ParamCarFisRefNo, ParamStkFisRefNo, ParamFisTip, ParamFatFisTip, ParamHediyeFisTip, ParamIadeFatFisTip;

        /// <summary>
        /// Both card flags are set to false at the end of Parametreler, after either TANIM branch.
        /// </summary>
        private static bool _ParamYeniCarKart;
        public static bool ParamYeniCarKart { get => _ParamYeniCarKart; set => _ParamYeniCarKart = value; }

        private static bool _ParamYeniStkKart;
        public static bool ParamYeniStkKart { get => _ParamYeniStkKart; set => _ParamYeniStkKart = value; }

        public static string ParamDepkod;
        public static bool ParamAcikHesCalFlag = false, ParamHediyeCekCalFlag = true;
        public static bool ParamFiyatDegFlag = false;
        /// <summary>
        /// Set from TANSATFIYNO when a TANIM row exists. Without such a row it keeps whatever it
        /// held before, 0 at start.
        /// </summary>
        public static int ParamSatisFiyNo = 0;

        //PARAMETRE DATABLE
        public static System.Data.DataTable ParamTblIslemtip = new System.Data.DataTable();
        /// <summary>
        /// ParamTblIslemtip above receives the ISLEMTIP rows ordered by ISLEMNO in Parametreler.
        /// Fill adds to the rows a table already holds, so calling Parametreler again adds the same
        /// rows a second time unless the table is cleared first.
        /// </summary>
        public static System.Data.DataTable ParamTblDepo = new System.Data.DataTable();

        /// <summary>
        /// Receives the BARKODBOY rows whose BARBOYNO is above 1000 during Parametreler, appended
        /// like the other shared tables.
        /// </summary>
        private static System.Data.DataTable _ParamTartiTable = new System.Data.DataTable();
        public static System.Data.DataTable ParamTartiTable { get => _ParamTartiTable; set => _ParamTartiTable = value; }

        /// <summary>
        /// One connection shared by every database method of Program. Each method closes it if it
        /// is open, opens it, and closes it again, because SqlConnection.Open throws on a
        /// connection that is already open. Its connection string has to be set before the first of
        /// these calls.
        /// </summary>
        public static SqlConnection baglan = new SqlConnection();

        public static DevExpress.Utils.DefaultBoolean touchmode = DevExpress.Utils.DefaultBoolean.False;

        /// <summary>
        /// Only the message helper is built here; the static fields keep their values across
        /// instances.
        /// </summary>
        public Program()
        {
            this.Msg = new Messages(ObredexCommon.Islemler.ApplicationName);

        }
        /********************************************** PARAMETRELER ******************************************/
        public void Parametreler()
        {

            // Loads the startup parameters in three steps over baglan. First come the next
            // reference numbers from the document tables, then the scale barcode and ISLEMTIP
            // lookup tables, then the TANIM row for KULKOD. Any exception reaches the catch at the
            // end, which closes the connection and rethrows.
            try
            {
                // Closing first and then opening gives a freshly opened connection even if an
                // earlier caller left it open.
                if (baglan.State == ConnectionState.Open) baglan.Close(); baglan.Open();
                System.Data.SqlClient.SqlCommand komut = new System.Data.SqlClient.SqlCommand();
                komut.Connection = baglan;
                // One batch computes each next number as MAX + 1, with ISNULL so that an empty
                // table yields 1. For example, a FATFIS whose highest FATFISREFNO is 41 gives
                // FATREFNO 42. NOLOCK reads without waiting on writers, so the maximum can include
                // rows that are not yet committed.
                komut.CommandText = "DECLARE @FATREFNO INT,@CARREFNO INT,@STKREFNO INT,@KASREFNO INT,@BANREFNO INT\r\n" +
                "SET @FATREFNO=(SELECT ISNULL(MAX(FATFISREFNO),0)+1 FROM FATFIS WITH(NOLOCK))\r\n" +
                "SET @CARREFNO=(SELECT ISNULL(MAX(CARFISREFNO),0)+1 FROM CARFIS WITH(NOLOCK))\r\n" +
                "SET @STKREFNO=(SELECT ISNULL(MAX(STKFISREFNO),0)+1 FROM STKFIS WITH(NOLOCK))\r\n" +
                "SET @BANREFNO=(SELECT ISNULL(MAX(BANFISREFNO),0)+1 FROM BANKAFIS WITH(NOLOCK))\r\n" +
                "SELECT \r\n" +
                "@FATREFNO AS FATREFNO,\r\n" +
                "@CARREFNO AS CARREFNO,\r\n" +
                "@STKREFNO AS STKREFNO,\r\n" +
                "@KASREFNO AS KASREFNO,\r\n" +
                "@BANREFNO AS BANREFNO";

                // The final SELECT of the batch has no FROM clause, so it produces exactly one row
                // whenever the batch runs.
                SqlDataReader oku = komut.ExecuteReader();
                if (oku.Read())
                {
                    // Each value is turned into text and parsed by Conversions.ToInteger, which
                    // throws if the text is not a whole number.
                    ParamFatFisRefNo = Conversions.ToInteger(oku["FATREFNO"].ToString());
                    ParamCarFisRefNo = Conversions.ToInteger(oku["CARREFNO"].ToString());
                    ParamStkFisRefNo = Conversions.ToInteger(oku["STKREFNO"].ToString());
                    ParamBanFisRefNo = Conversions.ToInteger(oku["BANREFNO"].ToString());
                    // The reader must be closed before the same connection runs the next command,
                    // since a connection without multiple active result sets allows one open
                    // reader at a time.
                    oku.Close();
                }
                else
                {
                    oku.Close();
                    // Leaves through return. The TANIM step and the resets of ParamYeniCarKart and
                    // ParamYeniStkKart are skipped on this path.
                    Msg.Mesaj("Referans Tablosuna Erişilemedi.\r\nLütfen Sağlayıcınızla İletişime Geçiniz ...", true);
                    return;
                }


                // The same command object is reused for every step, with its CommandText swapped
                // before each query.
                komut.CommandText = "select * from BARKODBOY WITH (NOLOCK)  where 1=1 AND BARBOYNO>1000";
                // SqlDataAdapter.Fill leaves an already open connection open, so baglan stays
                // usable for the next steps.
                SqlDataAdapter adap = new SqlDataAdapter(komut);
                adap.Fill(ParamTartiTable);

                ///PARAMETRE TABLALARI
                komut.CommandText = "select ISLEMNO,ISLEMKOD,ISLEMACIKLAMA,ISLEMTIPI from ISLEMTIP WITH(NOLOCK) ORDER BY ISLEMNO";
                adap.SelectCommand = komut;
                adap.Fill(ParamTblIslemtip);

                // The table is qualified with ObredexName so that TANIM can live in another
                // database than the document tables. The @KULKOD parameter stays attached to komut
                // for the rest of the method.
                komut.CommandText = "SELECT Top 1 * FROM " + ObredexName + "..TANIM WITH(NOLOCK) WHERE TANKULKOD=@KULKOD";
                // A parameter whose value is plain null counts as not supplied when the command
                // runs, so a null KULKOD is replaced with an empty string.
                komut.Parameters.AddWithValue("@KULKOD", KULKOD ?? "");
                oku = komut.ExecuteReader();

                // Top 1 without ORDER BY means that if several TANIM rows share the user code,
                // only one of them is used.
                if (oku.Read())
                {
                    ParamCarKod = oku["TANCARKOD"].ToString().Trim();
                    ParamKasKod = oku["TANKASKOD"].ToString().Trim();
                    ParamKasKartKod = oku["TANKASKARTKOD"].ToString().Trim();
                    ParamKasAdi = oku["TANKASACIKLAMA"].ToString().Trim();
                    ParamPosKod = oku["TANPOSKOD"].ToString().Trim();
                    ParamPosAdi = oku["TANPOSACIKLAMA"].ToString().Trim();
                    ParamPosKartKod = oku["TANPOSKARTKOD"].ToString().Trim();
                    ParamEvrOnTaki = oku["TANFATONTAKI"].ToString().Trim();
                    // A NULL or blank numeric column becomes an empty string here, which
                    // Conversions.ToInteger rejects with an exception. The catch then closes the
                    // connection and rethrows, and the text fields assigned above keep their new
                    // values.
                    ParamEvrNo = Conversions.ToInteger(oku["TANFATNO"].ToString().Trim());
                    ParamEvrHaneBoy = Conversions.ToInteger(oku["TANFATHANEBOY"].ToString().Trim());
                    ParamEEvrOnTaki = oku["TANEFATONTAKI"].ToString().Trim();
                    ParamEEvrNo = Conversions.ToInteger(oku["TANEFATNO"].ToString().Trim());
                    ParamEEvrHaneBoy = Conversions.ToInteger(oku["TANEFATHANEBOY"].ToString().Trim());
                    ParamFisTip = Conversions.ToInteger(oku["TANFISTIP"].ToString().Trim());
                    ParamFatFisTip = Conversions.ToInteger(oku["TANFATTIP"].ToString().Trim());
                    ParamIadeFatFisTip = Conversions.ToInteger(oku["TANFATIADETIP"].ToString().Trim());
                    ParamHediyeFisTip = Conversions.ToInteger(oku["TANFATHEDIYETIP"].ToString().Trim());

                    ParamSatisFiyNo = Conversions.ToInteger(oku["TANSATFIYNO"].ToString().Trim());

                    // The connection is closed inside the branch because nothing after the if/else
                    // uses it.
                    oku.Close();
                    if (baglan.State == ConnectionState.Open) baglan.Close();
                }
                else
                {
                    // No TANIM row for the user, so the main fields are blanked or zeroed.
                    // ParamKasKartKod, ParamPosKartKod, the ParamEEvr fields, ParamHediyeFisTip
                    // and ParamSatisFiyNo keep their previous values.
                    oku.Close();
                    ParamCarKod = "";
                    ParamKasKod = "";
                    ParamKasAdi = "";
                    ParamPosKod = "";
                    ParamPosAdi = "";
                    ParamEvrOnTaki = "";
                    ParamFisTip = 0;
                    ParamFatFisTip = 0;
                    ParamIadeFatFisTip = 0;
                    ParamEvrNo = 0;
                    ParamEvrHaneBoy = 0;

                    if (baglan.State == ConnectionState.Open) baglan.Close();
                    // The connection is closed before the message is shown, so it is not held
                    // while the message is up.
                    Msg.Mesaj("Lütfen Parametre Tanımlarını Yapınız ...", true);
                }
                // Reached after either TANIM branch, but not after the early return taken when the
                // reference numbers could not be read.
                ParamYeniCarKart = false;
                ParamYeniStkKart = false;
            }
            catch (System.Exception)
            {
                // The shared connection, and with it an open reader, is closed and the exception
                // is rethrown, so a caller does not go on with only some Param fields filled in.
                if (baglan.State == ConnectionState.Open) baglan.Close();
                throw;
            }

        }
        /// <summary>
        /// Runs the query text sorgu exactly as given on baglan and binds the result to grid as a
        /// new DataTable, replacing any earlier DataSource. On failure the connection is closed and
        /// the exception rethrown.
        /// </summary>
        public void Grid_doldur(DevExpress.XtraGrid.GridControl grid, string sorgu)
        {
            try
            {
                if (baglan.State == ConnectionState.Open) baglan.Close(); baglan.Open();
                System.Data.SqlClient.SqlCommand komut = new System.Data.SqlClient.SqlCommand();
                komut.Connection = baglan;
                // A CommandTimeout of 0 lets the query run with no time limit, so a long query
                // blocks the caller until it finishes.
                komut.CommandTimeout = 0;
                komut.CommandText = sorgu;
                SqlDataAdapter adapter = new SqlDataAdapter(komut);
                System.Data.DataTable dt = new System.Data.DataTable();
                adapter.Fill(dt);
                // DataSource is set only after Fill succeeds, so a failing query leaves the grid
                // with its previous rows.
                grid.DataSource = dt;
                baglan.Close();
            }
            catch (System.Exception)
            {
                if (baglan.State == ConnectionState.Open) baglan.Close();
                throw;

            }

        }
        /// <summary>
        /// Maps genkdvno to a percentage: 1 gives 0, 2 gives 1, 3 and 5 give 10, and 4 and 6 give
        /// 20. Any other number, including 0 or a negative, takes the default branch and returns 0.
        /// The result alone therefore cannot tell an unknown number from code 1.
        /// </summary>
        public decimal kdvoran(int genkdvno)
        {
            decimal result = default;
            try
            {
                switch (genkdvno)
                {
                    case 1:
                        {
                            result = 0m;
                            break;
                        }

                    case 2:
                        {
                            result = 1m;
                            break;
                        }

                    case 3:
                        {
                            result = 10m;
                            break;
                        }

                    case 4:
                        {
                            result = 20m;
                            break;
                        }

                    case 5:
                        {
                            result = 10m;
                            break;
                        }

                    case 6:
                        {
                            result = 20m;
                            break;
                        }

                    // No case matched, so result keeps the decimal default of 0.
                    default:
                        {
                            break;
                        }
                }
            }
            catch (System.Exception)
            {
                throw;
            }

            return result;
        }


        /// <summary>
        /// Returns true for every dialog result except None; OK, Cancel or Abort all give true.
        /// </summary>
        private bool canCloseFunc(DialogResult parameter)
        {
            return parameter != DialogResult.None;
        }

        /// <summary>
        /// Fills lookedit with a fixed table of three int ids, 0, 1 and 2, each shown with its
        /// number in front of the label. EditValue then holds the int and the name column is
        /// displayed. Exceptions are caught and dropped, so the caller gets no signal if binding
        /// fails.
        /// </summary>
        public void CalismaKontrolu(LookUpEdit lookedit)
        {
            try
            {
                var table = new System.Data.DataTable();

                table.Columns.Add("id", typeof(int));
                table.Columns.Add("name", typeof(string));

                table.Rows.Add(0, "0-İzin Verme");
                table.Rows.Add(1, "1-İzin Ver");
                table.Rows.Add(2, "2-Uyar");

                // The table is bound first, then ValueMember and DisplayMember name its id and
                // name columns.
                lookedit.Properties.DataSource = table;
                lookedit.Properties.ValueMember = "id";
                lookedit.Properties.DisplayMember = "name";
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Fills lookedit with fixed pairs of a three-digit string id with leading zeros, such as
        /// "052", and a country name. EditValue holds the string, so a stored value must include
        /// the zeros to match. Ids 006 and 021 each appear on two rows with different names.
        /// Exceptions are caught and dropped.
        /// </summary>
        public void mensei(LookUpEdit lookedit)
        {
            try
            {
                // The id column is a string, so a value of "52" does not match the row "052".
                var table = new System.Data.DataTable();

                table.Columns.Add("id", typeof(string));
                table.Columns.Add("name", typeof(string));

                table.Rows.Add("001", "FRANSA");
                table.Rows.Add("002", "BELÇİKA");
                table.Rows.Add("003", "HOLLANDA");
                table.Rows.Add("004", "ALMANYA");
                table.Rows.Add("005", "İTALYA");
                table.Rows.Add("006", "BİRLEŞİK KRALLIK (İngiltere, Galler, İskoçya, Kuzey İrlanda)");
                // Second row with id 006, carrying a shorter name than the row above.
                table.Rows.Add("006", "İNGİLTERE");
                table.Rows.Add("007", "İRLANDA");
                table.Rows.Add("008", "DANİMARKA");
                table.Rows.Add("009", "YUNANİSTAN");
                table.Rows.Add("010", "PORTEKİZ");
                table.Rows.Add("011", "İSPANYA");
                table.Rows.Add("012", "LÜKSEMBURG");
                table.Rows.Add("013", "ABD MINOR OUTLYING ADALARI");
                table.Rows.Add("021", "KANARYA ADALARI");
                // Second row with id 021, next to the row above with the same id.
                table.Rows.Add("021", "SEPTE(Ceuta)");
                table.Rows.Add("022", "CEUTA VE MELİLLA");
                table.Rows.Add("024", "İZLANDA");
                table.Rows.Add("025", "FAROE ADALARI");
                table.Rows.Add("028", "NORVEÇ");
                table.Rows.Add("029", "GÜNEY FRANSIZ TOPRAKLARI");
                table.Rows.Add("030", "İSVEÇ");
                table.Rows.Add("032", "FİNLANDİYA");
                table.Rows.Add("036", "İSVİÇRE");
                table.Rows.Add("038", "AVUSTURYA");
                table.Rows.Add("043", "ANDORRA");
                table.Rows.Add("044", "CEBELİ TARIK");
                table.Rows.Add("045", "VATİKAN");
                table.Rows.Add("046", "MALTA");
                table.Rows.Add("048", "YUGOSLAVYA");
                table.Rows.Add("052", "TÜRKİYE");
                table.Rows.Add("053", "ESTONYA");
                table.Rows.Add("054", "LETONYA");
                table.Rows.Add("055", "LİTVANYA");
                table.Rows.Add("060", "POLONYA");
                table.Rows.Add("062", "ÇEK CUMHURİYETİ");
                table.Rows.Add("063", "SLOVAKYA");
                table.Rows.Add("064", "MACARİSTAN");
                table.Rows.Add("066", "ROMANYA");
                table.Rows.Add("068", "BULGARİSTAN");
                table.Rows.Add("070", "ARNAVUTLUK");
                table.Rows.Add("072", "UKRAYNA");
                table.Rows.Add("073", "BEYAZ RUSYA");
                table.Rows.Add("074", "MOLDAVYA");
                table.Rows.Add("075", "RUSYA FEDERASYONU");
                table.Rows.Add("076", "GÜRCİSTAN");
                table.Rows.Add("077", "ERMENİSTAN");
                table.Rows.Add("078", "AZERBEYCAN-NAHÇIVAN");
                table.Rows.Add("079", "KAZAKİSTAN");
                table.Rows.Add("080", "TÜRKMENİSTAN");
                table.Rows.Add("081", "ÖZBEKİSTAN");
                table.Rows.Add("082", "TACİKİSTAN");
                table.Rows.Add("083", "KIRGIZİSTAN");
                table.Rows.Add("084", "ÇEÇEN CUMHURİYETİ");
                table.Rows.Add("085", "DAĞISTAN CUMHURİYETİ");
                table.Rows.Add("086", "TATARİSTAN");
                table.Rows.Add("087", "YAKUTİSTAN");
                table.Rows.Add("091", "SLOVENYA");
                table.Rows.Add("092", "HIRVATİSTAN");
                table.Rows.Add("093", "BOSNA-HERSEK");
                table.Rows.Add("094", "YUGOSLAVYA(SIRBİSTAN VE KARADAĞ)");
                table.Rows.Add("095", "KOSOVA");
                table.Rows.Add("096", "MAKEDONYA");
                table.Rows.Add("097", "KARADAĞ");
                table.Rows.Add("098", "SIRBİSTAN");
                table.Rows.Add("104", "MYANMAR");
                table.Rows.Add("182", "COOK ADALARI");
                table.Rows.Add("204", "FAS");
                table.Rows.Add("208", "CEZAYİR");
                table.Rows.Add("212", "TUNUS");
                table.Rows.Add("216", "LİBYA");
                table.Rows.Add("220", "MISIR");
                table.Rows.Add("224", "SUDAN");
                table.Rows.Add("228", "MORİTANYA");
                table.Rows.Add("232", "MALİ");
                table.Rows.Add("236", "BURKİNA FASO");
                table.Rows.Add("240", "NİJER");
                table.Rows.Add("244", "ÇAD");
                table.Rows.Add("247", "CAPE VERDE");
                table.Rows.Add("248", "SENEGAL");
                table.Rows.Add("252", "GAMBİYA");
                table.Rows.Add("257", "GİNE-BİSSAU");
                table.Rows.Add("260", "GİNE");
                table.Rows.Add("264", "SIERRA LEONE");
                table.Rows.Add("268", "LİBERYA");
                table.Rows.Add("272", "FİLDİŞİ SAHİLİ");
                table.Rows.Add("276", "GANA");
                table.Rows.Add("280", "TOGO");
                table.Rows.Add("284", "BENİN");
                table.Rows.Add("288", "NİJERYA");
                table.Rows.Add("302", "KAMERUN");
                table.Rows.Add("306", "ORTA AFRİKA CUMHURİYETİ");
                table.Rows.Add("310", "EKVATOR GİNESİ");
                table.Rows.Add("311", "SAO TOME AND PRINCIP");
                table.Rows.Add("314", "GABON");
                table.Rows.Add("318", "KONGO");
                table.Rows.Add("322", "Kongo (Demokratik Cum.) Eski Zaire");
                table.Rows.Add("324", "RUANDA");
                table.Rows.Add("328", "BURUNDİ");
                table.Rows.Add("329", "ST. HELENA VE BAĞLAN");
                table.Rows.Add("330", "ANGOLA");
                table.Rows.Add("334", "ETİYOPYA");
                table.Rows.Add("336", "ERİTRE");
                table.Rows.Add("338", "CİBUTİ");
                table.Rows.Add("342", "SOMALİ");
                table.Rows.Add("346", "KENYA");
                table.Rows.Add("350", "UGANDA");
                table.Rows.Add("352", "Tanzanya (Birleşik Cum.)");
                table.Rows.Add("355", "SEYŞEL ADALARI VE BA");
                table.Rows.Add("357", "İNGİLİZ HİNT OKY.TOP");
                table.Rows.Add("366", "MOZAMBİK");
                table.Rows.Add("370", "MADAGASKAR");
                table.Rows.Add("372", "REUNİON");
                table.Rows.Add("373", "MAURİTİUS");
                table.Rows.Add("375", "KOMORO ADALARI");
                table.Rows.Add("377", "MAYOTTE");
                table.Rows.Add("378", "ZAMBİA");
                table.Rows.Add("382", "ZİMBABVE");
                table.Rows.Add("386", "MALAVİ");
                table.Rows.Add("389", "NAMİBYA");
                table.Rows.Add("390", "GÜNEY AFRİKA CUMHURİ");
                table.Rows.Add("391", "BOSTVANA");
                table.Rows.Add("393", "SVAZİLAND");
                table.Rows.Add("395", "LESOTHO");
                table.Rows.Add("400", "AMERİKA BİRLEŞİK DEV");
                table.Rows.Add("404", "KANADA");
                table.Rows.Add("406", "GRÖNLAND");
                table.Rows.Add("408", "ST. PİERRE VE MİQUEL");
                table.Rows.Add("412", "MEKSİKA");
                table.Rows.Add("413", "BERMUDA");
                table.Rows.Add("416", "GUATEMALA");
                table.Rows.Add("421", "BELİZE");
                table.Rows.Add("424", "HONDURAS");
                table.Rows.Add("428", "EL SALVADOR");
                table.Rows.Add("432", "NİKARAGUA");
                table.Rows.Add("436", "KOSTA RİKA");
                table.Rows.Add("438", "LIESHTENSTEIN");
                table.Rows.Add("442", "PANAMA");
                table.Rows.Add("446", "ANGUILLA");
                table.Rows.Add("448", "KÜBA");
                table.Rows.Add("449", "ST. KİTTS ve NEVİS");
                table.Rows.Add("452", "HAİTİ");
                table.Rows.Add("453", "BAHAMA");
                table.Rows.Add("454", "TURKS VE CAİCOS ADAS");
                table.Rows.Add("456", "DOMİNİK CUMHURİYETİ");
                table.Rows.Add("457", "ABD VİRJİN ADALARI");
                table.Rows.Add("458", "GUADELUP");
                table.Rows.Add("459", "ANTIGUA VE BERMUDA");
                table.Rows.Add("460", "DOMİNİKA");
                table.Rows.Add("461", "İNGİLİZ VİRJİN ADALA");
                table.Rows.Add("462", "MARTİNİK");
                table.Rows.Add("463", "CAYMAN ADALARI");
                table.Rows.Add("464", "JAMAİKA");
                table.Rows.Add("465", "ST. LUCİA");
                table.Rows.Add("467", "ST VİNCENT VE GRENADİNLER");
                table.Rows.Add("469", "BARBADOS");
                table.Rows.Add("470", "MONTSERRAT");
                table.Rows.Add("472", "TRİNİDAD VE TOBAGO");
                table.Rows.Add("473", "GRENADA");
                table.Rows.Add("474", "ARUBA");
                table.Rows.Add("478", "HOLLANDA ANTİLLERİ");
                table.Rows.Add("480", "KOLOMBİYA");
                table.Rows.Add("484", "VENEZUELLA");
                table.Rows.Add("488", "GUYANA");
                table.Rows.Add("492", "SURİNAM");
                table.Rows.Add("493", "MONACO");
                table.Rows.Add("496", "FRANSIZ GUYANASI");
                table.Rows.Add("500", "EKVATOR");
                table.Rows.Add("504", "PERU");
                table.Rows.Add("508", "BREZİLYA");
                table.Rows.Add("512", "ŞİLİ");
                table.Rows.Add("516", "BOLİVYA");
                table.Rows.Add("520", "PARAGUAY");
                table.Rows.Add("524", "URUGUAY");
                table.Rows.Add("528", "ARJANTİN");
                table.Rows.Add("529", "FALKLAND ADALARI");
                table.Rows.Add("600", "KIBRIS RUM KESİMİ");
                table.Rows.Add("601", "KUZEY KIBRIS TÜRK CU");
                table.Rows.Add("604", "LÜBNAN");
                table.Rows.Add("608", "SURİYE");
                table.Rows.Add("612", "IRAK");
                table.Rows.Add("616", "İRAN");
                table.Rows.Add("624", "İSRAİL");
                table.Rows.Add("625", "İŞGAL ALTINDAKİ FİLİSTİN TOPRAĞI(GAZZE)");
                table.Rows.Add("626", "DOĞU TİMOR");
                table.Rows.Add("628", "ÜRDÜN");
                table.Rows.Add("632", "SUUDİ ARABİSTAN");
                table.Rows.Add("636", "KUVEYT");
                table.Rows.Add("640", "BAHREYN");
                table.Rows.Add("644", "KATAR");
                table.Rows.Add("647", "BİRLEŞİK ARAP EMİRLİ");
                table.Rows.Add("648", "DUBAİ");
                table.Rows.Add("649", "UMMAN");
                table.Rows.Add("652", "KUZEY YEMEN");
                table.Rows.Add("653", "YEMEN");
                table.Rows.Add("656", "GÜNEY YEMEN");
                table.Rows.Add("660", "AFGANİSTAN");
                table.Rows.Add("662", "PAKİSTAN");
                table.Rows.Add("664", "HİNDİSTAN");
                table.Rows.Add("666", "BANGLADEŞ");
                table.Rows.Add("667", "MALDİV ADALARI");
                table.Rows.Add("669", "SRİ LANKA");
                table.Rows.Add("672", "NEPAL");
                table.Rows.Add("674", "SAN MARİNO");
                table.Rows.Add("675", "BHUTAN");
                table.Rows.Add("676", "BURMA");
                table.Rows.Add("680", "TAYLAND");
                table.Rows.Add("684", "LAOS");
                table.Rows.Add("690", "VİETNAM");
                table.Rows.Add("696", "KAMBOÇYA");
                table.Rows.Add("700", "ENDONEZYA");
                table.Rows.Add("701", "MALEZYA");
                table.Rows.Add("703", "BRUNEİ");
                table.Rows.Add("706", "SİNGAPUR");
                table.Rows.Add("708", "FİLİPİNLER");
                table.Rows.Add("716", "MOĞOLİSTAN");
                table.Rows.Add("720", "ÇİN HALK CUMHURİYETİ");
                table.Rows.Add("724", "KUZEY KORE DEMOKRATİ");
                table.Rows.Add("728", "GÜNEY KORE CUMHURİYE");
                table.Rows.Add("732", "JAPONYA");
                table.Rows.Add("736", "TAYVAN");
                table.Rows.Add("740", "HONG KONG");
                table.Rows.Add("743", "MAKAO");
                table.Rows.Add("800", "AVUSTRALYA");
                table.Rows.Add("801", "PAPUA YENİ GİNE");
                table.Rows.Add("802", "AVUSTRALYA OKYANUSU");
                table.Rows.Add("803", "NAURU");
                table.Rows.Add("804", "YENİ ZELANDA");
                table.Rows.Add("806", "SOLOMON ADALARI");
                table.Rows.Add("807", "TUVALU");
                table.Rows.Add("808", "AMERİKAN OKYANUSYASI");
                table.Rows.Add("809", "YENİ KALODENYA VE BA");
                table.Rows.Add("811", "WALLİS VE FUTUNA ADA");
                table.Rows.Add("812", "KİRİBATİ");
                table.Rows.Add("813", "PİTCAİRN");
                table.Rows.Add("814", "YENİ ZELANDA OKYANUS");
                table.Rows.Add("815", "FİJİ");
                table.Rows.Add("816", "VANUATU");
                table.Rows.Add("817", "TONGA");
                table.Rows.Add("819", "BATI SAMAO");
                table.Rows.Add("820", "KUZEY MARİANA ADALARI");
                table.Rows.Add("822", "FRANSIZ POLİNEZYASI");
                table.Rows.Add("823", "MİKRONEZYA");
                table.Rows.Add("824", "MARSHALL ADALARI");
                table.Rows.Add("825", "PALAU");
                table.Rows.Add("830", "AMERİKA SAMOASI");
                table.Rows.Add("831", "GUAM");
                table.Rows.Add("833", "KOKOS ADALARI");
                table.Rows.Add("834", "CHRISTMAS ADALARI");
                table.Rows.Add("835", "HEARD ADALARI VE MC DONALD ADALARI");
                table.Rows.Add("836", "NORFOLK ADASI");
                table.Rows.Add("838", "NİUE");
                table.Rows.Add("839", "TOKELAU");
                table.Rows.Add("890", "KUTUP BÖLGELERİ");
                table.Rows.Add("891", "ANTARTİKA");
                table.Rows.Add("892", "BOUVET ADASI");
                table.Rows.Add("893", "GÜNEY GEORGIA VE GÜNEY SANDWICH ADALARI");
                table.Rows.Add("901", "BİSMARK ARCHİPELAGO");
                table.Rows.Add("958", "BİLİNEMEYEN ÜLKE VE TOPRAKLAR");
                table.Rows.Add("960", "SERBEST BÖLGE (BA-BS'de Kullanılan)");
                table.Rows.Add("961", "TÜRKİYE-SERBEST BÖLGE (BA-BS'de Kullanılan)");

                // Bound the same way as CalismaKontrolu: the id column is the stored value and the
                // name column is shown.
                lookedit.Properties.DataSource = table;
                lookedit.Properties.ValueMember = "id";
                lookedit.Properties.DisplayMember = "name";
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Rewrites a number typed with comma decimals into dot form. Empty input gives "0";
        /// otherwise every comma becomes a dot and nothing else changes. For example, "12,5" gives
        /// "12.5", while "1.234,5" gives "1.234.5", because existing dots are kept.
        /// </summary>
        public String rakamcevir(string deger)
        {
            string result;
            try
            {
                // The Visual Basic string comparison treats a null string as empty, so a null
                // deger also returns "0".
                if (Operators.CompareString(deger, "", false) == 0)
                    result = "0";
                else

                {
                    // Start position 1 and count -1 replace every comma; Binary compares
                    // characters exactly.
                    result = Strings.Replace(deger, ",", ".", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary);
                }
            }
            catch (System.Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Next-number helpers. Each runs one batch on the caller's command and returns the larger
        /// of two values: MAX + 1 over a document table, and the HARREFDEGER stored in HARREFNO for
        /// a fixed HARREFMODUL. The caller owns the command, its open connection and any
        /// transaction. Each call overwrites CommandText but leaves the command's Parameters
        /// untouched.
        /// </summary>
        public class EtaRef
        {
            public static int StokFis(SqlCommand komut, bool Guncelle)
            {
                try
                {

                    // The document table is read with NOLOCK but HARREFNO is not, so the HARREFNO
                    // read waits on uncommitted changes to that table.
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(STKFISREFNO) FROM STKFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=1),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    // ExecuteScalar returns the single NO value, which Conversions.ToInteger turns
                    // into an int. Any exception from the command reaches the caller unchanged
                    // through the rethrow.
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Same calculation over CARFIS and CARFISREFNO, with HARREFMODUL 2.
            /// </summary>
            public static int CariFis(SqlCommand komut, bool Guncelle)
            {
                try
                {
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(CARFISREFNO) FROM CARFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=2),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Same calculation over FATFIS and FATFISREFNO, with HARREFMODUL 3. Unlike the
            /// FATREFNO read in Parametreler, this one also takes the HARREFNO value into account.
            /// </summary>
            public static int Fatura(SqlCommand komut, bool Guncelle)
            {
                try
                {
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(FATFISREFNO) FROM FATFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=3),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Same calculation over IRSFIS and IRSFISREFNO, with HARREFMODUL 6.
            /// </summary>
            public static int Irsaliye(SqlCommand komut, bool Guncelle)
            {
                try
                {
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(IRSFISREFNO) FROM IRSFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=6),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Same calculation over MUHFIS and MUHFISREFNO, with HARREFMODUL 4.
            /// </summary>
            public static int Muhasebe(SqlCommand komut, bool Guncelle)
            {
                try
                {
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(MUHFISREFNO) FROM MUHFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=4),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Same calculation over KASAFIS and KASFISREFNO, with HARREFMODUL 38.
            /// </summary>
            public static int KasaFis(SqlCommand komut, bool Guncelle)
            {
                try
                {
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(KASFISREFNO) FROM KASAFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=38),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Same calculation over BANKAFIS and BANFISREFNO, with HARREFMODUL 39.
            /// </summary>
            public static int BankaFis(SqlCommand komut, bool Guncelle)
            {
                try
                {
                    komut.CommandText = "declare @FIS INT,@TBL INT\r\nSET @FIS=ISNULL((SELECT MAX(BANFISREFNO) FROM BANKAFIS WITH(NOLOCK)),0)+1\r\nSET @TBL=ISNULL((SELECT TOP 1 HARREFDEGER FROM HARREFNO WHERE HARREFMODUL=39),1)\r\nSELECT CASE WHEN @TBL>=@FIS THEN @TBL ELSE @FIS END NO";
                    return Conversions.ToInteger(komut.ExecuteScalar());
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds SQL batches, without running them, that rebuild the summary rows and stored
        /// totals for one code; the caller executes the returned text. Each method doubles every
        /// single quote in the code before placing it in a quoted literal, so AB'C becomes AB''C
        /// and stays one string value. A null code becomes an empty one.
        /// </summary>
        public class MizanDegerleri
        {
            /// <summary>
            /// Cari batch: deletes the code's CARMIZDEGER rows and inserts three kinds per month
            /// and CARHARISTIPNO. CARRAKTIP 2 sums CARHARDOVTUTAR per currency and keeps only
            /// groups whose total is above zero. CARRAKTIP 1 sums CARHARKALAN, and CARRAKTIP 3
            /// counts movements. A CARHARGCFLAG of 1 goes to CARBORC and any other flag to
            /// CARALACAK.
            /// </summary>
            public static string Cari(string Kod )
            {
                // After the inserts, CARKART receives IRSFIS totals (GCFLAG 1 and 2, FATFLAG 0,
                // IPTALFLAG 0) and SIPFIS totals as AKFLAG 1 minus AKFLAG 2. Its balance totals
                // come from CARHAR rows with CARHAROZELFIS 0: flag 1 rows of 100 and flag 2 rows
                // of 30 give CARBORCTOP 100, CARALACAKTOP 30 and CARBAKIYE 70. The LEFT JOIN with
                // ISNULL sets all three to 0 when no such rows exist.
                return "DECLARE @CARKOD VARCHAR(50) SET @CARKOD='" + (Kod ?? "").Replace("'", "''") + "' \r\n" +
    		"DELETE FROM CARMIZDEGER WHERE CARKOD=@CARKOD\r\n" +
    		"INSERT INTO CARMIZDEGER(CARKOD,CARAY,CARYIL,CARRAKTIP,CARDOVKOD,CARBORC,CARALACAK,CARISLTIP) SELECT CARHAR.CARHARCARKOD AS CARKOD, Month([CARHARTAR]) AS CARAY, Year([CARHARTAR]) AS CARYIL, 2 AS CARRAKTIP, CARHAR.CARHARDOVKOD, ISNULL(Sum(CASE WHEN CARHARGCFLAG=1 THEN CARHARDOVTUTAR ELSE 0 END),0) AS CARBORC, ISNULL(Sum(CASE WHEN [CARHARGCFLAG]=1 THEN 0 ELSE [CARHARDOVTUTAR] END),0) AS CARALACAK, CARHAR.CARHARISTIPNO AS CARISLTIP\r\n" +
    		"FROM CARHAR GROUP BY CARHAR.CARHARCARKOD, Month([CARHARTAR]), Year([CARHARTAR]), CARHAR.CARHARDOVKOD, CARHAR.CARHARISTIPNO HAVING (((CARHAR.CARHARCARKOD)=@CARKOD) AND ((Sum([CARHARDOVTUTAR]))>0))\r\n" +
    		"UNION ALL SELECT CARHAR.CARHARCARKOD,Month([CARHARTAR]) AS CARAY, Year([CARHARTAR]) AS CARYIL,1 AS CARRAKTIP,'',ISNULL(Sum(CASE WHEN [CARHARGCFLAG]=1 THEN [CARHARKALAN] ELSE 0 END ),0) AS CARBORC,ISNULL(Sum(CASE WHEN [CARHARGCFLAG]=1 THEN 0 ELSE [CARHARKALAN] END),0) AS CARALACAK, CARHAR.CARHARISTIPNO AS CARISLTIP\r\n" +
    		"FROM CARHAR GROUP BY Month([CARHARTAR]),Year([CARHARTAR]),CARHAR.CARHARCARKOD, CARHAR.CARHARISTIPNO, CARHAR.CARHARISTIPNO HAVING (((CARHAR.CARHARCARKOD)=@CARKOD))\r\n" +
    		"UNION ALL SELECT CARHAR.CARHARCARKOD,Month([CARHARTAR]) AS CARAY, Year([CARHARTAR]) AS CARYIL,3 AS CARRAKTIP,'',ISNULL(Sum(CASE WHEN [CARHARGCFLAG]=1 THEN 1 ELSE 0 END),0) AS CARBORC,ISNULL(Sum(CASE WHEN [CARHARGCFLAG]=1 THEN 0 ELSE 1 END ),0) AS CARALACAK, CARHAR.CARHARISTIPNO AS CARISLTIP\r\n" +
    		"FROM CARHAR GROUP BY Month([CARHARTAR]),Year([CARHARTAR]),CARHAR.CARHARCARKOD, CARHAR.CARHARISTIPNO, CARHAR.CARHARISTIPNO HAVING (((CARHAR.CARHARCARKOD)=@CARKOD))\r\nORDER BY Month([CARHARTAR]), CARHAR.CARHARISTIPNO \r\n" +
    		"update CARKART set  CARGIRIRSTOP=(SELECT ISNULL((SELECT SUM(IRSFISGENTOPLAM) FROM IRSFIS  WHERE IRSFISCARKOD=@CARKOD AND IRSFISGCFLAG=1 AND IRSFISFATFLAG=0 AND IRSFISIPTALFLAG=0),0.0) ) \r\n" +
    		",CARCIKIRSTOP=(SELECT ISNULL((SELECT SUM(IRSFISGENTOPLAM) FROM IRSFIS WHERE IRSFISCARKOD=@CARKOD AND IRSFISGCFLAG=2 AND IRSFISFATFLAG=0 AND IRSFISIPTALFLAG=0),0.0) ) ,CARGIRSIPTOPTUT=(SELECT ISNULL((SELECT SUM(SIPFISGENTOPLAM) FROM SIPFIS \r\n" +
    		"WHERE SIPFISCARKOD=@CARKOD AND SIPFISGCFLAG=1 AND SIPFISAKFLAG=1 AND SIPFISREZERVFLAG=1),0.0) - ISNULL((SELECT SUM(SIPFISGENTOPLAM) FROM SIPFIS WHERE SIPFISCARKOD=@CARKOD AND SIPFISGCFLAG=1 AND SIPFISAKFLAG=2 AND SIPFISREZERVFLAG=1),0.0)) \r\n" +
    		",CARCIKSIPTOPTUT=(SELECT ISNULL((SELECT SUM(SIPFISGENTOPLAM) FROM SIPFIS WHERE SIPFISCARKOD=@CARKOD AND SIPFISGCFLAG=2 AND SIPFISAKFLAG=1 AND SIPFISREZERVFLAG=1),0.0) - ISNULL((SELECT SUM(SIPFISGENTOPLAM) FROM SIPFIS WHERE SIPFISCARKOD=@CARKOD \r\n" +
    		"AND SIPFISGCFLAG=2 AND SIPFISAKFLAG=2 AND SIPFISREZERVFLAG=1),0.0)) where CARKOD=@CARKOD " +
    		"UPDATE CARKART SET CARBAKIYE=ISNULL(HAREKET.BAKIYE,0),CARBORCTOP=ISNULL(HAREKET.BORC,0),\r\n" +
    		"		CARALACAKTOP=ISNULL(HAREKET.ALACAK,0) FROM CARKART LEFT JOIN \r\n" +
    		"		(SELECT CARHARCARKOD,ISNULL(SUM(CASE WHEN CARHARGCFLAG=1 THEN CARHARTUTAR ELSE -CARHARTUTAR END),0) BAKIYE,ISNULL(SUM(CASE WHEN CARHARGCFLAG=1 THEN CARHARTUTAR ELSE 0 END),0) BORC,\r\n" +
    		"		ISNULL(SUM(CASE WHEN CARHARGCFLAG=2 THEN CARHARTUTAR ELSE 0 END),0) ALACAK \r\n" +
    		"		 FROM CARHAR WHERE CARHAROZELFIS=0 AND CARHARCARKOD=@CARKOD GROUP BY CARHARCARKOD) HAREKET ON CARKOD=HAREKET.CARHARCARKOD WHERE CARKOD=@CARKOD";
            }

            /// <summary>
            /// Stok batch: deletes the code's STKMIZDEGER and DEPSTKKART rows, then inserts monthly
            /// rows per STKHARANADEPO from STKHAR rows with STKHAROZELFIS 0. Kinds 1 to 5 sum
            /// STKHARMIKTAR through STKHARMIKTAR5, kind 6 sums STKHARTUTAR, kind 8 counts rows, and
            /// kind 9 sums STKHARDOVTUTAR per currency. The INSERT has no column list, so the
            /// SELECT's column order must match STKMIZDEGER.
            /// </summary>
            public static string Stok(string Kod )
            {
                // Each inner query groups by STKHARGCFLAG, so each of its rows carries only borc
                // (flag 1) or alacak (flag 2). Rows whose amount is zero are dropped, and the
                // outer GROUP BY merges the rest: in 10 and out 4 in depot A give borc 10, alacak
                // 4. STKKART's five balances are zeroed and then set to borc minus alacak for
                // kinds 1 to 5. The INNER JOIN updates nothing without summary rows, which leaves
                // the zeros. DEPSTKKART then gets one row per non-empty STKDEPO, for example
                // balance 6 in depot A.
                return "DECLARE @KOD AS VARCHAR(40)\r\nSET @KOD='" + (Kod ?? "").Replace("'", "''") + "'\r\n" +
                                "DELETE FROM STKMIZDEGER WHERE STKKOD=@KOD\r\n" +
                                "DELETE FROM DEPSTKKART WHERE DEPSTKSTKKOD=@KOD\r\n" +
                                "INSERT INTO STKMIZDEGER\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,1 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARMIKTAR) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARMIKTAR) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0  AND STKHARSTKKOD=@KOD\r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                " UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,2 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARMIKTAR2) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARMIKTAR2) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +

                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,3 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARMIKTAR3) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARMIKTAR3) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                " UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,4 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARMIKTAR4) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARMIKTAR4) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,5 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARMIKTAR5) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARMIKTAR5) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,6 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARTUTAR) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARTUTAR) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD\r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +

                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,7 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARTOPLAMIND) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARTOPLAMIND) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0  AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,8 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN COUNT(*) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN COUNT(*) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,9 AS RAKTIP,STKHARDOVKOD AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARDOVTUTAR) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARDOVTUTAR) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD \r\n" +
                                " GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO,STKHARDOVKOD)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0 AND STKHARSTKKOD=@KOD\r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +
                                "UNION ALL\r\n" +
                                "SELECT SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SUM(BORC) BORC,SUM(ALACAK)ALACAK,STKHARANADEPO  FROM (\r\n" +

                                "SELECT STKHARSTKKOD,YEAR(STKHARTAR) AS YIL,\r\n" +
                                "MONTH(STKHARTAR) AS AY,7 AS RAKTIP,'' AS DOVKOD,CASE WHEN STKHARGCFLAG=1 THEN SUM(STKHARTOPLAMMAS) ELSE 0 END BORC,\r\n" +
                                "CASE WHEN STKHARGCFLAG=2 THEN SUM(STKHARTOPLAMMAS) ELSE 0 END ALACAK\r\n" +
                                ",STKHARGCFLAG,STKHARANADEPO\r\n" +
                                " FROM STKHAR WHERE STKHAROZELFIS=0 AND STKHARSTKKOD=@KOD GROUP BY STKHARSTKKOD,YEAR(STKHARTAR),MONTH(STKHARTAR),STKHARGCFLAG,STKHARANADEPO)SS\r\n" +
                                " WHERE (SS.ALACAK-SS.BORC)<>0  AND STKHARSTKKOD=@KOD \r\n" +
                                "GROUP BY SS.STKHARSTKKOD,SS.YIL,SS.AY,SS.RAKTIP,SS.DOVKOD,SS.STKHARANADEPO \r\n" +

                                "UPDATE STKKART SET STKBAKIYE=0,STKBAKIYE2=0,STKBAKIYE3=0,STKBAKIYE4=0,STKBAKIYE5=0 WHERE STKKOD=@KOD\r\n" +
                                "UPDATE STKKART SET STKBAKIYE=MIZAN.MIK1,STKBAKIYE2=MIZAN.MIK2,STKBAKIYE3=MIZAN.MIK3,STKBAKIYE4=MIZAN.MIK4,STKBAKIYE5=MIZAN.MIK5 FROM STKKART KART\r\n" +
                                "INNER JOIN (SELECT SUM(CASE WHEN STKRAKTIP=1 THEN STKBORC-STKALACAK ELSE 0 END) MIK1,\r\n" +
                                "SUM(CASE WHEN STKRAKTIP=2 THEN STKBORC-STKALACAK ELSE 0 END) MIK2,\r\n" +
                                "SUM(CASE WHEN STKRAKTIP=3 THEN STKBORC-STKALACAK ELSE 0 END) MIK3,\r\n" +
                                "SUM(CASE WHEN STKRAKTIP=4 THEN STKBORC-STKALACAK ELSE 0 END) MIK4,\r\n" +
                                "SUM(CASE WHEN STKRAKTIP=5 THEN STKBORC-STKALACAK ELSE 0 END) MIK5,STKKOD\r\n" +
                                " FROM STKMIZDEGER WHERE STKRAKTIP IN(1,2,3,4,5) AND STKKOD=@KOD GROUP BY STKKOD) MIZAN\r\n" +
                                " ON MIZAN.STKKOD=KART.STKKOD\r\n" +

                                "INSERT INTO DEPSTKKART(\r\n" +
                                "DEPSTKSTKKOD, DEPSTKDEPOKOD, DEPSTKOZKOD1,DEPSTKOZKOD2,DEPSTKOZKOD3,DEPSTKOZKOD4,DEPSTKOZKOD5,\r\n" +
                                "DEPSTKACIK1,DEPSTKACIK2,DEPSTKACIK3,DEPSTKACIK4,DEPSTKACIK5, \r\n" +
                                "DEPSTKBAKIYE,DEPSTKBAKIYE2,DEPSTKBAKIYE3,DEPSTKBAKIYE4,DEPSTKBAKIYE5,\r\n" +
                                "DEPSTKYAOFIYAT,DEPSTKKRITIKSEVIYE,DEPSTKOPTIMALSEVIYE,DEPSTKBOLKODU,DEPSTKREYKODU,DEPSTKRAFKODU,DEPSTKCALFLAG)\r\n" +
                                "SELECT SS.STKKOD,STKDEPO,STKOZKOD1,STKOZKOD2,STKOZKOD3,STKOZKOD4,STKOZKOD5,STKACIK1,STKACIK2,STKACIK3,STKACIK4,STKACIK5,\r\n" +
                                "SUM(SS.BAKIYE),SUM(SS.BAKIYE2),SUM(SS.BAKIYE3),SUM(SS.BAKIYE4),SUM(SS.BAKIYE5),0 AS YAOFIYAT,\r\n" +
                                "STKKRITIKSEVIYE,STKOPTIMALSEVIYE,STKBOLKODU,STKREYKODU,STKRAFKODU,STKCALFLAG FROM (\r\n" +
                                "SELECT MIZAN.STKKOD,STKDEPO,\r\n" +
                                "CASE WHEN STKRAKTIP=1 THEN SUM(STKBORC) ELSE 0 END-CASE WHEN STKRAKTIP=1 THEN SUM(STKALACAK) ELSE 0 END AS BAKIYE\r\n" +
                                ",CASE WHEN STKRAKTIP=2 THEN SUM(STKBORC) ELSE 0 END-CASE WHEN STKRAKTIP=2 THEN SUM(STKALACAK) ELSE 0 END AS BAKIYE2\r\n" +
                                ",CASE WHEN STKRAKTIP=3 THEN SUM(STKBORC) ELSE 0 END-CASE WHEN STKRAKTIP=3 THEN SUM(STKALACAK) ELSE 0 END AS BAKIYE3\r\n" +
                                ",CASE WHEN STKRAKTIP=4 THEN SUM(STKBORC) ELSE 0 END-CASE WHEN STKRAKTIP=4 THEN SUM(STKALACAK) ELSE 0 END AS BAKIYE4\r\n" +
                                ",CASE WHEN STKRAKTIP=5 THEN SUM(STKBORC) ELSE 0 END-CASE WHEN STKRAKTIP=5 THEN SUM(STKALACAK) ELSE 0 END AS BAKIYE5\r\n" +
                                "FROM STKMIZDEGER MIZAN  WHERE STKDEPO<>'' AND STKRAKTIP IN(1,2,3,4,5)  AND STKKOD=@KOD  \r\n" +
                                "GROUP BY MIZAN.STKKOD,STKDEPO,STKRAKTIP)SS \r\n" +
                                "INNER JOIN STKKART KRT ON KRT.STKKOD=SS.STKKOD\r\n" +
                                "GROUP by SS.STKKOD,STKDEPO, STKOZKOD1,STKOZKOD2,STKOZKOD3,STKOZKOD4,STKOZKOD5,\r\n" +
                                "STKACIK1,STKACIK2,STKACIK3,STKACIK4,STKACIK5,STKKRITIKSEVIYE,STKOPTIMALSEVIYE,STKBOLKODU,STKREYKODU,STKRAFKODU,STKCALFLAG";
            }
            /// <summary>
            /// Kasa batch: rebuilds KASMIZDEGER for the code per year, month and KASHARISTIPNO.
            /// Kind 1 sums KASHARTUTAR, kind 2 sums KASHARDOVTUTAR per currency, and kind 3 counts
            /// movements. Only groups whose amount total is above zero are kept. A KASHARGCFLAG of
            /// 1 is borc and 2 is alacak. The INSERT has no column list, so the SELECT's column
            /// order must match KASMIZDEGER.
            /// </summary>
            public static string Kasa(string Kod )
            {
                // KASAKART totals are zeroed first, then set from kind 1 rows only: borc 500 and
                // alacak 200 give KASBORCTOP 500, KASALACAKTOP 200 and KASBAKIYE 300. Without kind
                // 1 rows the INNER JOIN update changes nothing, so the zeros remain.
                return "DECLARE @KASKOD VARCHAR(50) SET @KASKOD='" + (Kod ?? "").Replace("'", "''") + "' \r\n" +
					"DELETE FROM KASMIZDEGER WHERE KASKOD=@KASKOD \r\n" +
					"INSERT INTO KASMIZDEGER SELECT KASAHAR.KASHARKASKOD AS KASKOD, Year([KASHARTAR]) AS KASYIL, Month([KASHARTAR]) AS KASAY,1 AS KASRAKTIP,'' AS KASDOVKOD, Sum(CASE WHEN [KASAHAR].[KASHARGCFLAG]=1 THEN [KASAHAR].[KASHARTUTAR] ELSE 0 END) AS KASBORC, Sum(CASE WHEN [KASAHAR].[KASHARGCFLAG]=2 THEN [KASAHAR].[KASHARTUTAR] ELSE 0 END )  AS KASALACAK, KASAHAR.KASHARISTIPNO AS KASILTIP\r\n" +
                    		"FROM  KASAHAR GROUP BY KASAHAR.KASHARKASKOD,Year([KASHARTAR]), Month([KASHARTAR]), KASAHAR.KASHARISTIPNO HAVING (((KASAHAR.KASHARKASKOD)=@KASKOD) AND ((Sum([KASHARTUTAR]))>0)) UNION ALL SELECT KASAHAR.KASHARKASKOD, Year([KASHARTAR]) AS KASYIL, Month([KASHARTAR]) AS KASAY,2 AS KASRAKTIP,KASHARDOVKOD AS KASDOVKOD, Sum(CASE WHEN [KASAHAR].[KASHARGCFLAG]=1 then [KASAHAR].KASHARDOVTUTAR else 0 end) AS KASBORC, Sum(CASE WHEN [KASAHAR].[KASHARGCFLAG]=2 THEN [KASAHAR].KASHARDOVTUTAR ELSE 0 END)  AS KASALACAK, KASAHAR.KASHARISTIPNO AS KASILTIP\r\n" +
                    		"FROM  KASAHAR GROUP BY KASAHAR.KASHARKASKOD,Year([KASHARTAR]), Month([KASHARTAR]), KASAHAR.KASHARISTIPNO,KASAHAR.KASHARDOVKOD HAVING (((KASAHAR.KASHARKASKOD)=@KASKOD) AND ((Sum(KASHARDOVTUTAR))>0)) UNION ALL SELECT KASAHAR.KASHARKASKOD, Year([KASHARTAR]) AS KASYIL, Month([KASHARTAR]) AS KASAY,3 AS KASRAKTIP,'' AS KASDOVKOD, Sum(CASE WHEN [KASAHAR].[KASHARGCFLAG]=1 THEN 1 ELSE 0 END) AS KASBORC, Sum(CASE WHEN [KASAHAR].[KASHARGCFLAG]=2 THEN 1 ELSE 0 END)  AS KASALACAK, KASAHAR.KASHARISTIPNO AS KASILTIP\r\n" +
                    		"FROM  KASAHAR GROUP BY KASAHAR.KASHARKASKOD,Year([KASHARTAR]), Month([KASHARTAR]), KASAHAR.KASHARISTIPNO HAVING (((KASAHAR.KASHARKASKOD)=@KASKOD) AND ((Sum([KASHARTUTAR]))>0)) ORDER BY Month([KASHARTAR]),KASRAKTIP UPDATE KASAKART SET KASBORCTOP=0,KASALACAKTOP=0,KASBAKIYE=0 WHERE KASKOD=@KASKOD update KASAKART  set KASBORCTOP=ISNULL(HAREKET.BORC,0),KASALACAKTOP=ISNULL(HAREKET.ALACAK,0),KASBAKIYE=ISNULL(HAREKET.BAKIYE,0) FROM KASAKART INNER JOIN\r\n" +
                    		" (SELECT KASKOD,SUM(KASBORC)AS BORC,SUM(KASALACAK) AS ALACAK,SUM(KASBORC)-SUM(KASALACAK) AS BAKIYE FROM KASMIZDEGER \r\n" +
                    		"where 1 = 1  AND KASKOD =@KASKOD AND KASRAKTIP ='1' GROUP BY KASKOD) HAREKET ON KASAKART.KASKOD=HAREKET.KASKOD WHERE KASAKART.KASKOD=@KASKOD";
            }
            /// <summary>
            /// Banka batch: the same three kinds as Kasa, built from BANKAHAR into BANKHESMIZDEGER
            /// for one BANHARHESKOD. Kind 1 sums BANHARTUTAR, kind 2 sums BANHARDOVTUTAR per
            /// currency, and kind 3 counts movements. Each is grouped per year, month and
            /// BANHARISTIPNO, keeping groups above zero. The INSERT relies on BANKHESMIZDEGER's
            /// column order.
            /// </summary>
            public static string Banka(string Kod )
            {
                // BANKHESAP totals are zeroed and then refilled from kind 1 rows: borc 800 and
                // alacak 300 give BANHESBAKIYE 500. An account with no kind 1 rows keeps the
                // zeros, because the INNER JOIN matches nothing.
                return "DECLARE @BANHESKOD VARCHAR(50) SET @BANHESKOD='" + (Kod ?? "").Replace("'", "''") + "' \r\n" +
					"DELETE FROM BANKHESMIZDEGER WHERE BANHESKOD=@BANHESKOD \r\n" +
					"INSERT INTO BANKHESMIZDEGER \r\n" +
					"SELECT BANKAHAR.BANHARHESKOD, Year([BANHARTAR]) AS BANHESYIL, Month([BANHARTAR]) AS BANHESAY,1 AS BANHESRAKTIP,'' AS BANHESDOVKOD, Sum(CASE WHEN [BANKAHAR].[BANHARGCFLAG]=1 THEN [BANKAHAR].[BANHARTUTAR] ELSE 0 END) AS BANHESBORC, Sum(CASE WHEN [BANKAHAR].[BANHARGCFLAG]=2 THEN [BANKAHAR].[BANHARTUTAR] ELSE 0 end)  AS BANHESALACAK, BANKAHAR.BANHARISTIPNO AS BANHESILTIP\r\n" +
					"FROM BANKAHAR GROUP BY BANKAHAR.BANHARHESKOD, Year([BANHARTAR]), Month([BANHARTAR]), BANKAHAR.BANHARISTIPNO HAVING (((BANKAHAR.BANHARHESKOD)=@BANHESKOD) AND ((Sum([BANHARTUTAR]))>0)) UNION ALL \r\n" +
					"SELECT BANKAHAR.BANHARHESKOD, Year([BANHARTAR]) AS BANHESYIL, Month([BANHARTAR]) AS BANHESAY,2 AS BANHESRAKTIP,BANHARDOVKOD AS BANHESDOVKOD, Sum(CASE WHEN [BANKAHAR].[BANHARGCFLAG]=1 THEN [BANKAHAR].BANHARDOVTUTAR ELSE 0 END) AS BANHESBORC, Sum(CASE WHEN [BANKAHAR].[BANHARGCFLAG]=2 THEN [BANKAHAR].BANHARDOVTUTAR ELSE 0 END )  AS BANHESALACAK, BANKAHAR.BANHARISTIPNO AS BANHESILTIP\r\n" +
					"FROM BANKAHAR GROUP BY BANKAHAR.BANHARHESKOD, Year([BANHARTAR]), Month([BANHARTAR]), BANKAHAR.BANHARISTIPNO,BANKAHAR.BANHARDOVKOD HAVING (((BANKAHAR.BANHARHESKOD)=@BANHESKOD) AND ((Sum(BANHARDOVTUTAR))>0)) UNION ALL\r\n" +
					"SELECT BANKAHAR.BANHARHESKOD, Year([BANHARTAR]) AS BANHESYIL, Month([BANHARTAR]) AS BANHESAY,3 AS BANHESRAKTIP,'' AS BANHESDOVKOD, Sum(CASE WHEN [BANKAHAR].[BANHARGCFLAG]=1 THEN 1 ELSE 0 END) AS BANHESBORC, Sum(CASE WHEN [BANKAHAR].[BANHARGCFLAG]=2 THEN 1 ELSE 0 END)  AS BANHESALACAK, BANKAHAR.BANHARISTIPNO AS BANHESILTIP\r\n" +
					"FROM BANKAHAR GROUP BY BANKAHAR.BANHARHESKOD, Year([BANHARTAR]), Month([BANHARTAR]), BANKAHAR.BANHARISTIPNO HAVING (((BANKAHAR.BANHARHESKOD)=@BANHESKOD) AND ((Sum([BANHARTUTAR]))>0)) ORDER BY Month([BANHARTAR]),BANHESRAKTIP UPDATE BANKHESAP SET BANHESBORCTOP=0,BANHESALACAKTOP=0,BANHESBAKIYE=0 WHERE BANHESKOD=@BANHESKOD\r\n"+
					"update BANKHESAP  set BANHESBORCTOP=ISNULL(HAREKET.BORC,0),BANHESALACAKTOP=ISNULL(HAREKET.ALACAK,0),BANHESBAKIYE=ISNULL(HAREKET.BAKIYE,0) FROM BANKHESAP INNER JOIN (SELECT BANHESKOD,SUM(BANHESBORC)AS BORC,SUM(BANHESALACAK) AS ALACAK,SUM(BANHESBORC)-SUM(BANHESALACAK) AS BAKIYE FROM BANKHESMIZDEGER where 1 = 1\r\n" +
					" AND BANHESKOD =@BANHESKOD AND BANHESRAKTIP ='1' GROUP BY BANHESKOD) HAREKET ON BANKHESAP.BANHESKOD=HAREKET.BANHESKOD WHERE BANKHESAP.BANHESKOD=@BANHESKOD";
            }
        }

        /// <summary>
        /// Chooses the report title in FaturaYaz. BilgiFisi and GiderPusulasi get their own titles,
        /// and Fatura gets the FATURA title.
        /// </summary>
        public enum YazdirBelge
        {
            Fatura,
            BilgiFisi,
            GiderPusulasi
        }
        /// <summary>
        /// Checks a VergiNo against the RcoEFat SOAP service, with all state static: the client in
        /// _Service, the session id from the latest login, and the credentials. Kontrol reads
        /// _Service, but only the instance constructor assigns it. An EFaturaKontrol must therefore
        /// be constructed before Kontrol is called, and constructing another replaces the shared
        /// client.
        /// </summary>
        public class EFaturaKontrol
        {
            private static RcoEFat.IntegrationServiceSoapClient __Service = null;
            /// <summary>
            /// Session id from the most recent Login, replaced on every Kontrol call.
            /// </summary>
            private static string __SessionID;
            private static string _KullaniciKodu;
            private static string _KullaniciSifre;
            /// <summary>
            /// Sets the shared credentials when the type is first used. KullaniciKodu and
            /// KullaniciSifre can be reassigned before Kontrol, since Login reads them on each
            /// call.
            /// </summary>
            static EFaturaKontrol()
            {
                KullaniciKodu = "YOUR_USERNAME";
                KullaniciSifre = "YOUR_PASSWORD";
            }
            /// <summary>
            /// Creates a SOAP client from its default endpoint configuration and stores it in the
            /// static _Service, replacing any client created by an earlier instance.
            /// </summary>
            public EFaturaKontrol()
            {
                _Service =new RcoEFat.IntegrationServiceSoapClient();

            }

            public enum BelgeTipleri
            {
                Normal = 0,
                EFatura = 1,
                EArsiv = 2,
                Okc = 3
            }

            /// <summary>
            /// Decides from the first entry the service returns: true when its Unit is "PK", false
            /// otherwise. It also returns false when the result list is empty. Later entries are
            /// never examined, because both branches break. An empty or null VergiNo, a failed
            /// login or an error in the response each end in an exception.
            /// </summary>
            public static bool Kontrol(string VergiNo)
            {
                bool result = default;
                try
                {
                    if (string.IsNullOrEmpty(VergiNo)) throw new System.Exception("Lütfen Vergi No Giriniz ...");


                    // A new login runs on every call, so each check makes two service calls and
                    // replaces the stored session id.
                    Login();
                    // The request carries only the Identifier, together with the session id from
                    // the login just made.
                    var yanit = _Service.DGNCheckGibUser(_SessionID, new GIBUser() {Identifier = VergiNo });
                    // An error reported inside the response is turned into an exception carrying
                    // the service's description.
                    if (yanit.Exception != null) throw new System.Exception(yanit.Exception.Description);

                    foreach (var kullanici in yanit.Result)
                    {
                        if (kullanici.Unit == "PK")
                        {
                            result = true;
                            break;
                        }

                        else
                        {
                            result = false;
                            break;
                        }
                    }

                }
                catch (System.Exception)
                {
                    throw;
                }

                return result;
            }

            /// <summary>
            /// Logs in with the static credentials and stores the returned session id. On a
            /// reported error it throws before assigning _SessionID, so the previous id stays.
            /// </summary>
            private static void Login()
            {
                var yanit = _Service.DGNLogin(KullaniciKodu, KullaniciSifre);
                if (yanit.Exception != null) throw new System.Exception(yanit.Exception.Description);
                _SessionID = yanit.SessionID;
            }

            /// <summary>
            /// Property wrappers over the static fields. _Service and _SessionID are public, so
            /// other code can replace the client or the session.
            /// </summary>
            public static string _SessionID { get => __SessionID; set => __SessionID = value; }
            public static RcoEFat.IntegrationServiceSoapClient _Service { get => __Service; set => __Service = value; }
            public static string KullaniciKodu { get => _KullaniciKodu; set => _KullaniciKodu = value; }
            public static string KullaniciSifre { get => _KullaniciSifre; set => _KullaniciSifre = value; }
        }

        /// <summary>
        /// Prints the invoice whose FATFISREFNO is RefNo, its header and lines, as the report for
        /// ReportType (a return under the return title), KopyaSayisi copies, to PrinterName.
        /// </summary>
        public void FaturaYaz(int RefNo, string PrinterName, bool IadeFlag, short KopyaSayisi, Program.YazdirBelge ReportType)
        {
            // Reads the header and lines for RefNo into two named tables of one DataSet and closes
            // the connection. It then builds a report whose title follows ReportType and IadeFlag
            // and prints it with the requested number of copies.
            try
            {
                if (baglan.State == ConnectionState.Open) baglan.Close(); baglan.Open();
                System.Data.SqlClient.SqlCommand komut = new System.Data.SqlClient.SqlCommand();
                komut.Connection = baglan;
                komut.CommandText = "SELECT FATFISEVRAKNO,FATFISTAR,FATFISCARKOD,FATFISGENTOPLAM FROM FATFIS WITH(NOLOCK) WHERE FATFISREFNO=@REFNO";
                // The parameter is added once and reused by the second query, which names @REFNO
                // as well; adding it again would give the command two parameters with that name.
                komut.Parameters.AddWithValue("@REFNO", RefNo);
                SqlDataAdapter adap = new SqlDataAdapter(komut);
                DataSet veri = new DataSet();
                // Fill with a table name creates the FATFIS table in the DataSet. If RefNo matches
                // no row the table is empty, and the report is still built and printed.
                adap.Fill(veri, "FATFIS");
                // FATHAR lines are sorted by FATHARSIRANO, so the report receives them in line
                // order.
                komut.CommandText = "SELECT FATHARSTKKOD,FATHARMIKTAR,FATHARFIYAT,FATHARTUTAR FROM FATHAR WITH(NOLOCK) WHERE FATHARREFNO=@REFNO ORDER BY FATHARSIRANO";
                adap.SelectCommand = komut;
                adap.Fill(veri, "FATHAR");
                // The connection is closed before the report is built, so printing does not hold
                // it open.
                baglan.Close();

                // Example: GiderPusulasi with IadeFlag true gives the display name "İADE GİDER
                // PUSULASI", and Fatura with IadeFlag false gives "FATURA".
                string baslik = ReportType == YazdirBelge.BilgiFisi ? "BİLGİ FİŞİ" : ReportType == YazdirBelge.GiderPusulasi ? "GİDER PUSULASI" : "FATURA";
                DevExpress.XtraReports.UI.XtraReport rapor = new DevExpress.XtraReports.UI.XtraReport();
                rapor.DisplayName = IadeFlag ? "İADE " + baslik : baslik;
                rapor.DataSource = veri;
                // printcopies has to be set before Print, because the StartPrint handler reads it
                // once printing begins.
                printcopies = KopyaSayisi;
                // A new report is created on each call, so the handler is attached exactly once to
                // each report's printing system.
                rapor.PrintingSystem.StartPrint += new PrintDocumentEventHandler(PrintingSystem_StartPrint);
                // Prints straight to the printer named PrinterName.
                rapor.Print(PrinterName);
            }
            catch (System.Exception)
            {
                if (baglan.State == ConnectionState.Open) baglan.Close();
                throw;
            }
        }

        /// <summary>
        /// Runs when printing starts and copies this instance's printcopies into the print
        /// document's printer settings, so the copy count from FaturaYaz takes effect.
        /// </summary>
        private void PrintingSystem_StartPrint(object sender, PrintDocumentEventArgs e)
        {
            
            e.PrintDocument.PrinterSettings.Copies = printcopies;
        }

        /// <summary>
        /// Instance field defaulting to 1. FaturaYaz overwrites it before each print, so an
        /// instance prints with the count from its latest FaturaYaz call.
        /// </summary>
        short printcopies = 1;
    }
}
