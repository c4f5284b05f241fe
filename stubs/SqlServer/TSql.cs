// Part of the SQL Server stand-in (see Sunucu.cs): runs a T-SQL batch on SQLite. It splits the batch
// into statements, keeps DECLAREd @variables and their SET values for the later statements, and
// rewrites only the forms this project sends: WITH(NOLOCK), ISNULL, TOP n (also in a sub-query),
// DB..TABLE (another database's file, attached), YEAR/MONTH and UPDATE T ... FROM T ALIAS.
// CASE ... END runs on SQLite as it is.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ElbeRio.SqlServer
{
    /// <summary>
    /// One statement's outcome: a result set (Adlar, Tipler, Satirlar) or a count of changed rows.
    /// </summary>
    public class Sonuc
    {
        public string[] Adlar;
        public Type[] Tipler;
        public List<object[]> Satirlar;
        public int Etkilenen = -1;
    }

    public class TSql : IDisposable
    {
        private readonly SqliteConnection _Baglanti;
        private readonly string _Klasor;
        private readonly string _Veritabani;
        private readonly HashSet<string> _Ekliler = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public TSql(string Klasor, string Veritabani)
        {
            _Klasor = Klasor;
            _Veritabani = Veritabani;
            Directory.CreateDirectory(Klasor);
            _Baglanti = new SqliteConnection("Data Source=" + Dosya(Veritabani));
            _Baglanti.Open();
        }

        private string Dosya(string Veritabani) => Path.Combine(_Klasor, Veritabani.ToUpperInvariant() + ".sqlite");

        public void Dispose()
        {
            _Baglanti.Dispose();
        }

        public List<Sonuc> Calistir(string Toplu, Dictionary<string, object> Degiskenler)
        {
            var sonuclar = new List<Sonuc>();
            foreach (string ifade in Bol(Toplu))
            {
                Match m = Regex.Match(ifade, @"^\s*DECLARE\s+(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    foreach (string tanim in Parcala(m.Groups[1].Value, ','))
                    {
                        Match d = Regex.Match(tanim, @"^\s*(@\w+)\s+(?:AS\s+)?[\w\s(),]*?(?:=(.*))?$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        // The declared type is ignored: the variable holds whatever SQLite yields
                        // for the initial value, or null, where SQL Server converts the value to
                        // the declared type.
                        Degiskenler[d.Groups[1].Value] = d.Groups[2].Success ? Skaler(d.Groups[2].Value, Degiskenler) : null;
                    }
                    continue;
                }
                m = Regex.Match(ifade, @"^\s*SET\s+(@\w+)\s*=(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    Degiskenler[m.Groups[1].Value] = Skaler(m.Groups[2].Value, Degiskenler);
                    continue;
                }
                // Other SET statements, such as SET NOCOUNT ON, are dropped without effect, so row
                // counts are still sent.
                if (Regex.IsMatch(ifade, @"^\s*SET\s", RegexOptions.IgnoreCase)) continue;
                sonuclar.Add(Yurut(Cevir(ifade), Degiskenler));
            }
            return sonuclar;
        }

        private object Skaler(string Ifade, Dictionary<string, object> Degiskenler)
        {
            using (SqliteCommand komut = Komut("SELECT " + Cevir(Ifade), Degiskenler))
            {
                object deger = komut.ExecuteScalar();
                return deger is DBNull ? null : deger;
            }
        }

        private SqliteCommand Komut(string Sql, Dictionary<string, object> Degiskenler)
        {
            var komut = new SqliteCommand(Sql, _Baglanti);
            foreach (string ad in Regex.Matches(Disarda(Sql), @"@\w+").Cast<Match>().Select(x => x.Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (!Degiskenler.ContainsKey(ad)) throw new InvalidOperationException("Must declare the scalar variable \"" + ad + "\".");
                komut.Parameters.Add(new SqliteParameter(ad, Degiskenler[ad] ?? DBNull.Value));
            }
            return komut;
        }

        private Sonuc Yurut(string Sql, Dictionary<string, object> Degiskenler)
        {
            using (SqliteCommand komut = Komut(Sql, Degiskenler))
            using (SqliteDataReader oku = komut.ExecuteReader())
            {
                if (oku.FieldCount == 0) return new Sonuc { Etkilenen = oku.RecordsAffected };
                var s = new Sonuc { Adlar = new string[oku.FieldCount], Tipler = new Type[oku.FieldCount], Satirlar = new List<object[]>() };
                while (oku.Read())
                {
                    var satir = new object[oku.FieldCount];
                    for (int i = 0; i < satir.Length; i++) satir[i] = oku.IsDBNull(i) ? null : oku.GetValue(i);
                    s.Satirlar.Add(satir);
                }
                for (int i = 0; i < s.Adlar.Length; i++)
                {
                    s.Adlar[i] = oku.GetName(i);
                    s.Tipler[i] = Tip(oku.GetDataTypeName(i), s.Satirlar.Select(r => r[i]).Where(v => v != null).ToList());
                    foreach (object[] satir in s.Satirlar)
                    {
                        if (satir[i] != null) satir[i] = Convert.ChangeType(satir[i], s.Tipler[i], System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// The column's SQL Server type: from its values, else from its declared type.
        /// </summary>
        private static Type Tip(string Bildirilen, List<object> Degerler)
        {
            var tipler = Degerler.Select(v => v is int || v is short || v is byte ? typeof(long) : v is float ? typeof(double) : v.GetType()).Distinct().ToList();
            if (tipler.Count == 0)
            {
                string b = (Bildirilen ?? "").ToUpperInvariant();
                return b.Contains("CHAR") || b.Contains("TEXT") ? typeof(string) : b.Contains("DATE") ? typeof(DateTime) : b.Contains("DEC") || b.Contains("NUM") || b.Contains("MONEY") ? typeof(decimal) : b.Contains("FLOAT") || b.Contains("REAL") ? typeof(double) : b.Contains("BIT") ? typeof(bool) : typeof(int);
            }
            if (tipler.Count > 1) return tipler.All(t => t == typeof(long) || t == typeof(double) || t == typeof(decimal)) ? (tipler.Contains(typeof(decimal)) ? typeof(decimal) : typeof(double)) : typeof(string);
            // Types come from the returned values, not from the declared column types that SQL
            // Server reports: a bigint column whose values all fit in int is reported as int, and
            // values 5 and 2.5 together give double.
            if (tipler[0] == typeof(long)) return Degerler.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? typeof(int) : typeof(long);
            return tipler[0] == typeof(bool) || tipler[0] == typeof(double) || tipler[0] == typeof(decimal) || tipler[0] == typeof(DateTime) ? tipler[0] : typeof(string);
        }

        /// <summary>
        /// Rewrites one statement's T-SQL forms into SQLite's.
        /// </summary>
        private string Cevir(string Ifade)
        {
            // The hint is removed, so reads follow SQLite's locking rather than SQL Server's
            // uncommitted reads.
            string sql = Regex.Replace(Ifade, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\[?(\w+)\]?\.\.", x => Ekle(x.Groups[1].Value));
            // STRFTIME returns text with a leading zero, such as '03' for March, where SQL Server
            // returns the int 3, so MONTH(x) = 3 is false in SQLite.
            sql = Regex.Replace(sql, @"\b(YEAR|MONTH)\s*\(", x => x.Groups[1].Value.ToUpperInvariant() == "YEAR" ? "STRFTIME('%Y'," : "STRFTIME('%m',", RegexOptions.IgnoreCase);
            // UPDATE T ... FROM T ALIAS updates the aliased rows; SQLite joins T to FROM, so the two are tied by rowid.
            string d = Disarda(sql);
            Match u = Regex.Match(d, @"^\s*UPDATE\s+(\w+)\s+SET\b.*?\b(FROM\s+\1)\s+(?!INNER\b|LEFT\b|JOIN\b|WHERE\b)(\w+)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (u.Success)
            {
                string kosul = " " + u.Groups[1].Value + ".rowid=" + u.Groups[3].Value + ".rowid_";
                int yer = -1, derinlik = 0;
                foreach (Match k in new Regex(@"[()]|\bWHERE\b", RegexOptions.IgnoreCase).Matches(d, u.Index + u.Length))
                {
                    derinlik += k.Value == "(" ? 1 : k.Value == ")" ? -1 : 0;
                    if (derinlik == 0 && k.Length == 5) { yer = k.Index + 5; break; }
                }
                sql = yer < 0 ? sql.TrimEnd() + " WHERE" + kosul : sql.Insert(yer, kosul + " AND");
                sql = sql.Remove(u.Groups[2].Index, u.Groups[2].Length).Insert(u.Groups[2].Index, "FROM (SELECT rowid AS rowid_,* FROM " + u.Groups[1].Value + ")");
            }
            // Only a literal count is rewritten; TOP (@n), TOP n PERCENT and WITH TIES stay as
            // they are and fail in SQLite.
            for (Match m; (m = Regex.Matches(sql, @"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase).Cast<Match>().LastOrDefault()) != null;)
            {
                int son = KapsamSonu(sql, m.Index + m.Length);
                sql = sql.Substring(0, m.Index) + "SELECT " + sql.Substring(m.Index + m.Length, son - m.Index - m.Length) + " LIMIT " + m.Groups[1].Value + sql.Substring(son);
            }
            return sql;
        }

        /// <summary>
        /// Attaches another database's file once, and names its schema.
        /// </summary>
        private string Ekle(string Veritabani)
        {
            if (Veritabani.Equals(_Veritabani, StringComparison.OrdinalIgnoreCase)) return "main.";
            if (_Ekliler.Add(Veritabani))
            {
                using (var komut = new SqliteCommand("ATTACH DATABASE @dosya AS [" + Veritabani + "]", _Baglanti))
                {
                    komut.Parameters.Add(new SqliteParameter("@dosya", Dosya(Veritabani)));
                    komut.ExecuteNonQuery();
                }
            }
            return "[" + Veritabani + "].";
        }

        /// <summary>
        /// The end of the (sub-)query that starts at Bas: its closing parenthesis or the text's end.
        /// </summary>
        private static int KapsamSonu(string Sql, int Bas)
        {
            string d = Disarda(Sql);
            for (int i = Bas, derinlik = 0; i < d.Length; i++)
            {
                if (d[i] == '(') derinlik++;
                else if (d[i] == ')' && derinlik-- == 0) return i;
            }
            return Sql.TrimEnd().TrimEnd(';').Length;
        }

        /// <summary>
        /// The text with string literals, quoted names and comments blanked out, same length.
        /// </summary>
        private static string Disarda(string Sql)
        {
            return Regex.Replace(Sql, @"'(?:[^']|'')*'|\[[^\]]*\]|""[^""]*""|--[^\n]*|/\*.*?\*/", x => new string(' ', x.Length), RegexOptions.Singleline);
        }

        /// <summary>
        /// Splits a text at Ayrac where it stands outside parentheses and literals.
        /// </summary>
        private static IEnumerable<string> Parcala(string Metin, char Ayrac)
        {
            string d = Disarda(Metin);
            int bas = 0;
            for (int i = 0, derinlik = 0; i < d.Length; i++)
            {
                if (d[i] == '(') derinlik++;
                else if (d[i] == ')') derinlik--;
                else if (d[i] == Ayrac && derinlik == 0)
                {
                    yield return Metin.Substring(bas, i - bas);
                    bas = i + 1;
                }
            }
            yield return Metin.Substring(bas);
        }

        /// <summary>
        /// Splits a batch into statements: at ';' and where a statement keyword starts a new one
        /// outside parentheses (SET inside UPDATE, SELECT after UNION/ALL or in INSERT ... SELECT stay).
        /// </summary>
        private static List<string> Bol(string Toplu)
        {
            var ifadeler = new List<string>();
            string d = Disarda(Toplu);
            int bas = 0, derinlik = 0;
            string ilk = null, onceki = null;
            bool setVar = false, selectVar = false;
            foreach (Match m in Regex.Matches(d, @"[@#\w]+|[();]"))
            {
                string k = m.Value.ToUpperInvariant();
                if (k == "(") { derinlik++; continue; }
                if (k == ")") { derinlik--; continue; }
                if (derinlik != 0) continue;
                bool yeni = k == ";" || k == "DECLARE" || k == "INSERT" || k == "UPDATE" || k == "DELETE" || k == "CREATE" || k == "DROP" || k == "ALTER"
                    || (k == "SET" && !(ilk == "UPDATE" && !setVar))
                    || (k == "SELECT" && onceki != "UNION" && onceki != "ALL" && onceki != "EXCEPT" && onceki != "INTERSECT" && !(ilk == "INSERT" && !selectVar));
                if (yeni)
                {
                    if (Toplu.Substring(bas, m.Index - bas).Trim() != "") ifadeler.Add(Toplu.Substring(bas, m.Index - bas));
                    bas = k == ";" ? m.Index + 1 : m.Index;
                    ilk = k == ";" ? null : k;
                    setVar = selectVar = false;
                }
                else if (ilk == null) ilk = k;
                if (k == "SET") setVar = true;
                if (k == "SELECT" || k == "VALUES") selectVar = true;
                onceki = k;
            }
            if (Toplu.Substring(bas).Trim() != "") ifadeler.Add(Toplu.Substring(bas));
            return ifadeler;
        }
    }
}
