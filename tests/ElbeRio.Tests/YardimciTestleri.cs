/*
 * Tests Program helpers that need no database. These cover VAT rate lookup by code, comma-to-dot
 * number text, filling LookUpEdit controls, building SQL text from MizanDegerleri, and the
 * e-invoice tax number check. The last test briefly changes a static user code and restores it in
 * finally, so later tests see the original value.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.XtraEditors;
using Xunit;

namespace ElbeRio.Tests
{
    public class YardimciTestleri
    {
        private readonly Program program = new Program();

        [Fact]
        public void KdvOrani_KodunOraniniVerir_BilinmeyenKodSifir()
        {
            // Codes 1 to 6 give 0, 1, 10, 20, 10 and 20; an unknown code such as 99 gives 0.
            Assert.Equal(new decimal[] { 0, 1, 10, 20, 10, 20, 0 }, new[] { 1, 2, 3, 4, 5, 6, 99 }.Select(program.kdvoran));
        }

        [Fact]
        public void RakamCevir_VirgulleriNoktaYapar_BosSifirVerir()
        {
            Assert.Equal("12.5", program.rakamcevir("12,5"));
            // Every comma is replaced, so "1,234,5" becomes "1.234.5" rather than a grouped
            // number.
            Assert.Equal("1.234.5", program.rakamcevir("1,234,5"));
            Assert.Equal("0", program.rakamcevir(""));
        }

        [Fact]
        public void CalismaKontrolu_VeMensei_LookupDoldurur_DegerMetniniBulur()
        {
            var calisma = new LookUpEdit();
            program.CalismaKontrolu(calisma);
            // The work-check list has three rows, and value 2 displays as "2-Uyar".
            Assert.Equal(3, ((DataTable)calisma.Properties.DataSource).Rows.Count);
            calisma.SelectedValue = 2;
            Assert.Equal("2-Uyar", calisma.Text);

            var mensei = new LookUpEdit();
            program.mensei(mensei);
            Assert.Equal("id", mensei.Properties.ValueMember);
            // The origin list is keyed by string ids such as "052".
            mensei.SelectedValue = "052";
            Assert.Equal("TÜRKİYE", mensei.Text);
        }

        [Fact]
        public void MizanDegerleri_KoduYazar_TirnagiIkiler_NullBosKod()
        {
            Assert.StartsWith("DECLARE @CARKOD VARCHAR(50) SET @CARKOD='120.01' ", Program.MizanDegerleri.Cari("120.01"));
            // The code goes inside single quotes, with embedded quotes doubled: A'B becomes
            // 'A''B'. A null code is written as ''.
            Assert.Contains("SET @KOD='A''B'\r\n", Program.MizanDegerleri.Stok("A'B"));
            Assert.StartsWith("DECLARE @KASKOD VARCHAR(50) SET @KASKOD='' ", Program.MizanDegerleri.Kasa(null));
            Assert.StartsWith("DECLARE @BANHESKOD VARCHAR(50) SET @BANHESKOD='B1' ", Program.MizanDegerleri.Banka("B1"));
        }

        [Fact]
        public void EFaturaKontrol_PkKullaniciDogru_DigerleriYanlis_BosNoHata()
        {
            new Program.EFaturaKontrol();
            Assert.True(Program.EFaturaKontrol.Kontrol("1111111111"));
            Assert.False(Program.EFaturaKontrol.Kontrol("2222222222"));
            Assert.False(Program.EFaturaKontrol.Kontrol("9999999999"));
            // An empty number throws a plain Exception before any other check.
            Assert.Equal("Lütfen Vergi No Giriniz ...", Assert.Throws<Exception>(() => Program.EFaturaKontrol.Kontrol("")).Message);

            // A refused login stops the check with the service's description.
            string kullanici = Program.EFaturaKontrol.KullaniciKodu;
            // An empty user code makes the login fail, and the service's message is passed on as
            // the exception text.
            Program.EFaturaKontrol.KullaniciKodu = "";
            try
            {
                Assert.Equal("Kullanıcı adı boş olamaz.", Assert.Throws<Exception>(() => Program.EFaturaKontrol.Kontrol("1111111111")).Message);
            }
            finally
            {
                Program.EFaturaKontrol.KullaniciKodu = kullanici;
            }
        }
    }
}
