// Stand-in for Microsoft SQL Server, which can't be had here. It listens on 127.0.0.1, speaks
// enough of TDS 7.4 (MS-TDS) for System.Data.SqlClient: PRELOGIN without encryption, LOGIN7, SQL
// batches and RPC sp_executesql, result sets as COLMETADATA/ROW/DONE and failures as ERROR tokens.
// The work is done by SQLite (Mono.Data.Sqlite): each database is one file in the data folder, see
// TSql.cs for the T-SQL forms it rewrites.
//   mono SqlServer.exe DATAFOLDER PORT              serves until stopped
//   mono SqlServer.exe DATAFOLDER -i DATABASE FILE  runs a .sql file (batches split by GO), as sqlcmd
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ElbeRio.SqlServer
{
    public class Sunucu
    {
        private readonly TcpListener _Dinleyici;
        private readonly string _Klasor;

        public Sunucu(string Klasor, int Port)
        {
            _Klasor = Klasor;
            // This binds to the loopback address only, so unlike a SQL Server instance it accepts
            // no connections from other machines.
            _Dinleyici = new TcpListener(IPAddress.Loopback, Port);
        }

        public int Port => ((IPEndPoint)_Dinleyici.LocalEndpoint).Port;

        public void Baslat()
        {
            _Dinleyici.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient istemci = _Dinleyici.AcceptTcpClient();
                        new Thread(() => new Oturum(istemci, _Klasor).Calis()) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Durdur()
        {
            _Dinleyici.Stop();
        }

        /// <summary>
        /// Runs a .sql file into a database, batch by batch (a line "GO" ends a batch).
        /// </summary>
        public static void DosyaCalistir(string Klasor, string Veritabani, string Dosya)
        {
            using (var tsql = new TSql(Klasor, Veritabani))
            {
                // Only a line holding GO alone ends a batch; sqlcmd also accepts a repeat count
                // after GO, which this split leaves inside the batch text.
                foreach (string toplu in Regex.Split(File.ReadAllText(Dosya), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (toplu.Trim() != "") tsql.Calistir(toplu, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
                }
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length == 4 && args[1] == "-i")
            {
                DosyaCalistir(args[0], args[2], args[3]);
                return 0;
            }
            if (args.Length != 2)
            {
                Console.Error.WriteLine("SqlServer.exe DATAFOLDER PORT | SqlServer.exe DATAFOLDER -i DATABASE FILE.sql");
                return 2;
            }
            var sunucu = new Sunucu(args[0], int.Parse(args[1]));
            sunucu.Baslat();
            Console.WriteLine("Listening on 127.0.0.1:" + sunucu.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// One client connection: reads TDS messages and answers them.
    /// </summary>
    internal class Oturum
    {
        private const int PaketBoyu = 4096;
        private readonly NetworkStream _Akis;
        private readonly string _Klasor;
        private TSql _TSql;

        public Oturum(TcpClient Istemci, string Klasor)
        {
            _Akis = Istemci.GetStream();
            _Klasor = Klasor;
        }

        public void Calis()
        {
            try
            {
                byte tip;
                byte[] mesaj;
                while ((mesaj = MesajOku(out tip)) != null)
                {
                    switch (tip)
                    {
                        // The PRELOGIN answer always reports encryption as not supported, whatever
                        // the client asks, whereas SQL Server can negotiate TLS here.
                        case 18: Gonder(OnGirisCevabi()); break;
                        // Login reads only the database name; user name and password are never
                        // checked, whereas SQL Server rejects bad credentials.
                        case 16: Gonder(Giris(mesaj)); break;
                        case 1: Gonder(Yurut(Encoding.Unicode.GetString(mesaj, BitConverter.ToInt32(mesaj, 0), mesaj.Length - BitConverter.ToInt32(mesaj, 0)), null, false)); break;
                        case 3: Gonder(Rpc(mesaj)); break;
                        case 6: Gonder(Bitti(0xFD, 0x20, 0, 0)); break;
                        // Other message types, such as transaction manager requests that SQL
                        // Server handles, get an error here.
                        default: Gonder(Hata("Unsupported TDS message type " + tip, 0xFD)); break;
                    }
                }
            }
            catch (IOException) { }
            finally
            {
                _Akis.Close();
                if (_TSql != null) _TSql.Dispose();
            }
        }

        private byte[] Oku(int Uzunluk)
        {
            var tampon = new byte[Uzunluk];
            for (int okunan = 0, n; okunan < Uzunluk; okunan += n)
            {
                n = _Akis.Read(tampon, okunan, Uzunluk - okunan);
                if (n == 0) return null;
            }
            return tampon;
        }

        private byte[] MesajOku(out byte Tip)
        {
            var mesaj = new MemoryStream();
            byte durum;
            do
            {
                byte[] baslik = Oku(8);
                Tip = 0;
                if (baslik == null) return null;
                Tip = baslik[0];
                durum = baslik[1];
                byte[] govde = Oku(((baslik[2] << 8) | baslik[3]) - 8);
                if (govde == null) return null;
                mesaj.Write(govde, 0, govde.Length);
            } while ((durum & 1) == 0);
            return mesaj.ToArray();
        }

        /// <summary>
        /// Sends a tabular result (type 4), split into packets; the last one carries end of message.
        /// </summary>
        private void Gonder(byte[] Veri)
        {
            int konum = 0, no = 1;
            do
            {
                int boy = Math.Min(PaketBoyu - 8, Veri.Length - konum);
                bool son = konum + boy >= Veri.Length;
                var paket = new byte[boy + 8];
                paket[0] = 4;
                paket[1] = (byte)(son ? 1 : 0);
                paket[2] = (byte)((boy + 8) >> 8);
                paket[3] = (byte)(boy + 8);
                paket[6] = (byte)no++;
                Array.Copy(Veri, konum, paket, 8, boy);
                _Akis.Write(paket, 0, paket.Length);
                konum += boy;
            } while (konum < Veri.Length);
        }

        private static byte[] OnGirisCevabi()
        {
            // VERSION 15.0.2000, ENCRYPTION not supported, INSTOPT ok, MARS off.
            byte[] veri = { 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 };
            var cevap = new MemoryStream();
            byte[] secenek = { 0, 1, 2, 4 };
            int[] boy = { 6, 1, 1, 1 };
            int konum = secenek.Length * 5 + 1;
            for (int i = 0; i < secenek.Length; i++)
            {
                cevap.Write(new[] { secenek[i], (byte)(konum >> 8), (byte)konum, (byte)0, (byte)boy[i] }, 0, 5);
                konum += boy[i];
            }
            cevap.WriteByte(0xFF);
            cevap.Write(veri, 0, veri.Length);
            return cevap.ToArray();
        }

        private byte[] Giris(byte[] Mesaj)
        {
            string veritabani = Encoding.Unicode.GetString(Mesaj, BitConverter.ToUInt16(Mesaj, 68), BitConverter.ToUInt16(Mesaj, 70) * 2);
            // An empty database name always means master here, whereas SQL Server uses the login's
            // default database.
            if (veritabani == "") veritabani = "master";
            _TSql = new TSql(_Klasor, veritabani);
            var y = new Yazici();
            y.OrtamDegisti(1, veritabani, "master");
            y.OrtamDegisti(4, PaketBoyu.ToString(), PaketBoyu.ToString());
            y.Bayt(0xE3).Kisa(8).Bayt(7).Bayt(5).Baytlar(Yazici.Harmanlama).Bayt(0);
            var ack = new Yazici().Bayt(1).Baytlar(new byte[] { 0x74, 0, 0, 4 }).BMetin("Microsoft SQL Server").Baytlar(new byte[] { 15, 0, 0x07, 0xD0 }).Dizi();
            y.Bayt(0xAD).Kisa(ack.Length).Baytlar(ack);
            return y.Baytlar(Bitti(0xFD, 0, 0, 0)).Dizi();
        }

        /// <summary>
        /// RPC: only sp_executesql (statement, parameter list, then the parameter values).
        /// </summary>
        private byte[] Rpc(byte[] Mesaj)
        {
            var o = new Okuyucu(Mesaj, BitConverter.ToInt32(Mesaj, 0));
            int adBoyu = o.Kisa();
            string yordam = adBoyu == 0xFFFF ? (o.Kisa() == 10 ? "sp_executesql" : "?") : o.Metin(adBoyu);
            o.Kisa();
            // Only sp_executesql runs; any other procedure, including ones SQL Server provides,
            // gets the not-found error.
            if (!yordam.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) return Hata("Could not find stored procedure '" + yordam + "'.", 0xFE);
            var degerler = new List<KeyValuePair<string, object>>();
            while (o.Konum < Mesaj.Length && Mesaj[o.Konum] != 0x80 && Mesaj[o.Konum] != 0xFF)
            {
                string ad = o.Metin(o.Bayt());
                o.Bayt();
                degerler.Add(new KeyValuePair<string, object>(ad, o.Deger()));
            }
            var parametreler = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The first two values, the statement and the parameter list, are dropped, so the
            // declared parameter types are ignored and each value keeps the type the client sent,
            // where SQL Server converts to the declared type.
            foreach (var d in degerler.Skip(2)) parametreler[d.Key] = d.Value;
            return Yurut((string)degerler[0].Value, parametreler, true);
        }

        private byte[] Yurut(string Sql, Dictionary<string, object> Parametreler, bool Yordam)
        {
            var y = new Yazici();
            byte done = Yordam ? (byte)0xFF : (byte)0xFD, son = Yordam ? (byte)0xFE : (byte)0xFD;
            try
            {
                foreach (Sonuc s in _TSql.Calistir(Sql, Parametreler ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)))
                {
                    if (s.Adlar != null)
                    {
                        y.SatirKumesi(s);
                        y.Baytlar(Bitti(done, 0x11, 0xC1, s.Satirlar.Count));
                    }
                    else y.Baytlar(Bitti(done, s.Etkilenen >= 0 ? 0x11 : 0x01, 0, Math.Max(s.Etkilenen, 0)));
                }
            }
            catch (Exception ex)
            {
                return y.Baytlar(Hata(ex.Message, son)).Dizi();
            }
            // The return status is always 0.
            if (Yordam) y.Bayt(0x79).Tam(0);
            return y.Baytlar(Bitti(son, 0, 0, 0)).Dizi();
        }

        private static byte[] Bitti(byte Token, int Durum, int Komut, long Sayi)
        {
            return new Yazici().Bayt(Token).Kisa(Durum).Kisa(Komut).Uzun(Sayi).Dizi();
        }

        private static byte[] Hata(string Mesaj, byte Token)
        {
            var govde = new Yazici().Tam(50000).Bayt(1).Bayt(16).Kisa(Mesaj.Length).Baytlar(Encoding.Unicode.GetBytes(Mesaj)).BMetin("ElbeRio").BMetin("").Tam(1).Dizi();
            return new Yazici().Bayt(0xAA).Kisa(govde.Length).Baytlar(govde).Baytlar(Bitti(Token, 0x02, 0, 0)).Dizi();
        }
    }

    /// <summary>
    /// Reads TDS values (little-endian) from a message.
    /// </summary>
    internal class Okuyucu
    {
        private readonly byte[] _Veri;
        public int Konum;

        public Okuyucu(byte[] Veri, int Konum)
        {
            _Veri = Veri;
            this.Konum = Konum;
        }

        public byte Bayt() => _Veri[Konum++];
        public int Kisa() { Konum += 2; return BitConverter.ToUInt16(_Veri, Konum - 2); }
        public int Tam() { Konum += 4; return BitConverter.ToInt32(_Veri, Konum - 4); }
        public byte[] Baytlar(int Uzunluk) { var b = new byte[Uzunluk]; Array.Copy(_Veri, Konum, b, 0, Uzunluk); Konum += Uzunluk; return b; }
        public string Metin(int Karakter) => Encoding.Unicode.GetString(Baytlar(Karakter * 2));

        /// <summary>
        /// A parameter's TYPE_INFO followed by its value; null for a NULL value.
        /// </summary>
        public object Deger()
        {
            byte tip = Bayt();
            switch (tip)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E:
                    {
                        Bayt();
                        int boy = Bayt();
                        if (boy == 0) return null;
                        byte[] b = Baytlar(boy);
                        if (tip == 0x68) return b[0] != 0;
                        if (tip == 0x6D) return boy == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        if (tip == 0x6E) return (boy == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                        if (tip == 0x6F) return boy == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)) : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                        return boy == 1 ? b[0] : boy == 2 ? BitConverter.ToInt16(b, 0) : boy == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                    }
                case 0x6A: case 0x6C:
                    {
                        Bayt(); Bayt();
                        byte olcek = Bayt();
                        int boy = Bayt();
                        if (boy == 0) return null;
                        byte[] b = Baytlar(boy);
                        var tam = new int[4];
                        Buffer.BlockCopy(b, 1, tam, 0, Math.Min(boy - 1, 12));
                        return new decimal(tam[0], tam[1], tam[2], b[0] == 0, olcek);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    {
                        int azami = Kisa();
                        Baytlar(5);
                        byte[] b;
                        if (azami == 0xFFFF)
                        {
                            long toplam = BitConverter.ToInt64(Baytlar(8), 0);
                            if (toplam == -1) return null;
                            var ms = new MemoryStream();
                            for (int parca; (parca = Tam()) != 0;) ms.Write(Baytlar(parca), 0, parca);
                            b = ms.ToArray();
                        }
                        else
                        {
                            int boy = Kisa();
                            if (boy == 0xFFFF) return null;
                            b = Baytlar(boy);
                        }
                        return tip == 0xE7 || tip == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
                    }
                case 0x63: case 0x23:
                    {
                        Tam();
                        Baytlar(5);
                        int boy = Tam();
                        if (boy == -1) return null;
                        byte[] b = Baytlar(boy);
                        return tip == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
                    }
                default:
                    // Parameter types not listed above, such as uniqueidentifier, varbinary, date
                    // or datetime2, throw here, though SQL Server accepts them.
                    throw new NotSupportedException("Unsupported parameter type 0x" + tip.ToString("X2"));
            }
        }
    }

    /// <summary>
    /// Builds TDS token streams (little-endian).
    /// </summary>
    internal class Yazici
    {
        // Collation: LCID 1033, code page 1252.
        public static readonly byte[] Harmanlama = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream _Akis = new MemoryStream();

        public Yazici Bayt(int Deger) { _Akis.WriteByte((byte)Deger); return this; }
        public Yazici Baytlar(byte[] Deger) { _Akis.Write(Deger, 0, Deger.Length); return this; }
        public Yazici Kisa(int Deger) => Baytlar(BitConverter.GetBytes((ushort)Deger));
        public Yazici Tam(int Deger) => Baytlar(BitConverter.GetBytes(Deger));
        public Yazici Uzun(long Deger) => Baytlar(BitConverter.GetBytes(Deger));
        public Yazici BMetin(string Deger) => Bayt(Deger.Length).Baytlar(Encoding.Unicode.GetBytes(Deger));
        public byte[] Dizi() => _Akis.ToArray();

        public void OrtamDegisti(int Tur, string Yeni, string Eski)
        {
            var govde = new Yazici().Bayt(Tur).BMetin(Yeni).BMetin(Eski).Dizi();
            Bayt(0xE3).Kisa(govde.Length).Baytlar(govde);
        }

        /// <summary>
        /// COLMETADATA and one ROW token a row. Types: int/bigint (INTN), bit, float, decimal(38,s),
        /// datetime, nvarchar(4000).
        /// </summary>
        public void SatirKumesi(Sonuc S)
        {
            Bayt(0x81).Kisa(S.Adlar.Length);
            var olcek = new byte[S.Adlar.Length];
            for (int i = 0; i < S.Adlar.Length; i++)
            {
                Type t = S.Tipler[i];
                Tam(0).Kisa(1);
                if (t == typeof(int) || t == typeof(long)) Bayt(0x26).Bayt(t == typeof(int) ? 4 : 8);
                else if (t == typeof(bool)) Bayt(0x68).Bayt(1);
                else if (t == typeof(double)) Bayt(0x6D).Bayt(8);
                else if (t == typeof(DateTime)) Bayt(0x6F).Bayt(8);
                else if (t == typeof(decimal))
                {
                    // Precision is always 38 and the scale is the largest scale among the column's
                    // values, capped at 10 (1.5 and 2.25 give scale 2), whereas SQL Server reports
                    // the column's declared precision and scale.
                    olcek[i] = (byte)Math.Min(10, S.Satirlar.Where(r => r[i] != null).Select(r => (decimal.GetBits((decimal)r[i])[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max());
                    Bayt(0x6A).Bayt(17).Bayt(38).Bayt(olcek[i]);
                }
                else Bayt(0xE7).Kisa(8000).Baytlar(Harmanlama);
                BMetin(S.Adlar[i]);
            }
            foreach (object[] satir in S.Satirlar)
            {
                Bayt(0xD1);
                for (int i = 0; i < satir.Length; i++)
                {
                    object v = satir[i];
                    Type t = S.Tipler[i];
                    if (t == typeof(string) && v == null) Kisa(0xFFFF);
                    else if (v == null) Bayt(0);
                    else if (t == typeof(int)) Bayt(4).Tam((int)v);
                    else if (t == typeof(long)) Bayt(8).Uzun((long)v);
                    else if (t == typeof(bool)) Bayt(1).Bayt((bool)v ? 1 : 0);
                    else if (t == typeof(double)) Bayt(8).Baytlar(BitConverter.GetBytes((double)v));
                    else if (t == typeof(DateTime))
                    {
                        var d = (DateTime)v;
                        Bayt(8).Tam((d.Date - new DateTime(1900, 1, 1)).Days).Tam((int)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                    }
                    else if (t == typeof(decimal))
                    {
                        decimal m = decimal.Truncate(decimal.Round((decimal)v, olcek[i]) * (decimal)Math.Pow(10, olcek[i]));
                        int[] bit = decimal.GetBits(m);
                        Bayt(17).Bayt(m < 0 ? 0 : 1).Tam(bit[0]).Tam(bit[1]).Tam(bit[2]).Tam(0);
                    }
                    else
                    {
                        byte[] b = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                        // Text longer than 4000 characters is cut at 8000 bytes, where SQL Server
                        // would send the whole value.
                        Kisa(Math.Min(b.Length, 8000)).Baytlar(b.Take(8000).ToArray());
                    }
                }
            }
        }
    }
}
