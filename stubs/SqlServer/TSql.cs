// Stand-in for SQL Server, which cannot be had here: this part of the TDS server that hands statements on to
// PostgreSQL turns the T-SQL forms the pages use into PostgreSQL (tokens, statement split, rewrites, EXEC parsing).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal enum TokKind { Space, Comment, Str, NStr, Quoted, Bracket, Word, Var, Number, Punct }

    internal sealed class Tok
    {
        public TokKind Kind;
        public string Text;
        public Tok(TokKind kind, string text) { Kind = kind; Text = text; }
        public bool Is(string s) { return string.Equals(Text, s, StringComparison.OrdinalIgnoreCase); }
        public bool Significant { get { return Kind != TokKind.Space && Kind != TokKind.Comment; } }
    }

    /// <summary>What a rewrite needs besides the tokens: sp_executesql parameter names (lower case, with '@'),
    /// the order in which they are used (positional $n), and a look-up of function names for <c>dbo.Name(</c>.</summary>
    internal sealed class RewriteContext
    {
        public ICollection<string> Names;
        public List<string> Order = new List<string>();
        public Func<string, string> Function;
    }

    internal static class TSql
    {
        #region Tokens

        public static List<Tok> Tokenize(string s)
        {
            List<Tok> list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                char d = i + 1 < n ? s[i + 1] : '\0';
                int st = i;
                TokKind kind;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(s[i])) i++;
                    kind = TokKind.Space;
                }
                else if (c == '-' && d == '-')
                {
                    while (i < n && s[i] != '\n') i++;
                    kind = TokKind.Comment;
                }
                else if (c == '/' && d == '*')
                {
                    int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2;
                    kind = TokKind.Comment;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && d == '\''))
                {
                    kind = c == '\'' ? TokKind.Str : TokKind.NStr;
                    i += c == '\'' ? 1 : 2;
                    i = Close(s, i, '\'');
                }
                else if (c == '"')
                {
                    kind = TokKind.Quoted;
                    i = Close(s, i + 1, '"');
                }
                else if (c == '[')
                {
                    kind = TokKind.Bracket;
                    i = Close(s, i + 1, ']');
                }
                else if (c == '@')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    kind = TokKind.Var;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    kind = TokKind.Word;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(s[i])) i++;
                    }
                    // A hex binary constant such as 0x1F, which SQL Server reads as one literal,
                    // is split here into the number 0 and the word x1F.
                    kind = TokKind.Number;
                }
                else
                {
                    i++;
                    kind = TokKind.Punct;
                }
                list.Add(new Tok(kind, s.Substring(st, i - st)));
            }
            return list;
        }

        /// <summary>Index after the closing quote character (a doubled quote is an escaped one).</summary>
        private static int Close(string s, int i, char q)
        {
            while (i < s.Length)
            {
                if (s[i] == q)
                {
                    if (i + 1 < s.Length && s[i + 1] == q) { i += 2; continue; }
                    return i + 1;
                }
                i++;
            }
            return i;
        }

        /// <summary>Splits a batch into statements at top-level semicolons, and before a session option
        /// (<c>SET NOCOUNT ON</c>, <c>SET FMTONLY OFF</c>: SET, a word, not '=') that follows without one.</summary>
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            List<List<Tok>> result = new List<List<Tok>>();
            List<Tok> cur = new List<Tok>();
            int depth = 0;
            for (int i = 0; i < toks.Count; i++)
            {
                Tok t = toks[i];
                // SQL Server separates statements without any semicolons, but here a new statement
                // starts only at a top-level semicolon or at this SET case. Two SELECTs in a row
                // with no semicolon between them therefore stay one statement.
                if (depth == 0 && t.Kind == TokKind.Word && t.Is("set") && HasSignificant(cur))
                {
                    int opt = NextSig(toks, i, toks.Count), after = NextSig(toks, opt, toks.Count);
                    if (opt < toks.Count && toks[opt].Kind == TokKind.Word && (after == toks.Count || toks[after].Text != "="))
                    {
                        result.Add(cur);
                        cur = new List<Tok>();
                    }
                }
                if (t.Kind == TokKind.Punct)
                {
                    if (t.Text == "(") depth++;
                    else if (t.Text == ")") depth--;
                    else if (t.Text == ";" && depth <= 0)
                    {
                        if (HasSignificant(cur)) result.Add(cur);
                        cur = new List<Tok>();
                        continue;
                    }
                }
                cur.Add(t);
            }
            if (HasSignificant(cur)) result.Add(cur);
            return result;
        }

        public static bool HasSignificant(List<Tok> toks)
        {
            foreach (Tok t in toks) if (t.Significant) return true;
            return false;
        }

        /// <summary>The significant tokens only.</summary>
        public static List<Tok> Sig(List<Tok> toks)
        {
            List<Tok> r = new List<Tok>();
            foreach (Tok t in toks) if (t.Significant) r.Add(t);
            return r;
        }

        public static string Text(List<Tok> toks, int from, int to)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = from; i < to; i++) sb.Append(toks[i].Text);
            return sb.ToString();
        }

        private static int NextSig(List<Tok> t, int i, int end)
        {
            for (i++; i < end; i++) if (t[i].Significant) return i;
            return end;
        }

        private static int Match(List<Tok> t, int open, int end)
        {
            int depth = 0;
            for (int i = open; i < end; i++)
            {
                if (t[i].Kind != TokKind.Punct) continue;
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")" && --depth == 0) return i;
            }
            return end;
        }

        /// <summary>Top-level comma-separated ranges of (from, to).</summary>
        private static List<int[]> Args(List<Tok> t, int from, int to)
        {
            List<int[]> r = new List<int[]>();
            int depth = 0, st = from;
            for (int i = from; i < to; i++)
            {
                if (t[i].Kind != TokKind.Punct) continue;
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
                else if (t[i].Text == "," && depth == 0) { r.Add(new int[] { st, i }); st = i + 1; }
            }
            r.Add(new int[] { st, to });
            return r;
        }

        /// <summary>The value of a string literal token ('' unescaped).</summary>
        public static string Unquote(Tok t)
        {
            string s = t.Kind == TokKind.NStr ? t.Text.Substring(1) : t.Text;
            return s.Substring(1, Math.Max(0, s.Length - 2)).Replace("''", "'");
        }

        #endregion

        #region Rewrite

        /// <summary>Rewrites one T-SQL statement into PostgreSQL.</summary>
        public static string Rewrite(List<Tok> toks, RewriteContext ctx)
        {
            return Emit(toks, 0, toks.Count, ctx ?? new RewriteContext());
        }

        private static string Emit(List<Tok> t, int from, int to, RewriteContext ctx)
        {
            StringBuilder sb = new StringBuilder();
            string limit = null, lastWord = null;
            for (int i = from; i < to; i++)
            {
                Tok k = t[i];
                int next = NextSig(t, i, to);
                bool call = next < to && t[next].Text == "(";
                switch (k.Kind)
                {
                    case TokKind.Bracket:
                    case TokKind.Word:
                        string name = k.Kind == TokKind.Bracket ? k.Text.Substring(1, k.Text.Length - 2).Replace("]]", "]") : k.Text;
                        if (name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next < to && t[next].Text == ".")
                        {
                            int fn = NextSig(t, next, to), paren = NextSig(t, fn, to);
                            if (ctx.Function != null && fn < to && t[fn].Kind == TokKind.Word && paren < to && t[paren].Text == "(")
                            {
                                sb.Append(ctx.Function(t[fn].Text));      // scalar function dbo.Name(...)
                                i = fn;
                            }
                            else i = next;
                            continue;
                        }
                        if (k.Kind == TokKind.Bracket)
                        {
                            sb.Append(Ident(name));
                            break;
                        }
                        string lw = name.ToLowerInvariant();
                        if (call && lw == "isnull") sb.Append("coalesce");
                        else if (call && lw == "scope_identity")
                        {
                            sb.Append("tsql_identity()");
                            i = Match(t, next, to);
                        }
                        else if (call && (lw == "convert" || lw == "cast"))
                        {
                            int close = Match(t, next, to);
                            sb.Append(lw == "cast" ? EmitCast(t, next + 1, close, ctx) : EmitConvert(t, next + 1, close, ctx));
                            i = close;
                        }
                        else if (lw == "top" && (lastWord == "select" || lastWord == "distinct" || lastWord == "all") && next < to)
                        {
                            // TOP is rewritten only after SELECT, DISTINCT or ALL, so TOP in
                            // UPDATE or DELETE is left as it stands. With TOP 10 PERCENT, which
                            // SQL Server reads as a share of the rows, the limit here becomes 10
                            // rows and the word PERCENT stays in the text.
                            int end = t[next].Text == "(" ? Match(t, next, to) : next;
                            limit = Emit(t, next, end + 1, ctx);
                            i = end;
                        }
                        else sb.Append(k.Text);
                        lastWord = lw;
                        continue;
                    case TokKind.NStr:
                        sb.Append(k.Text.Substring(1));
                        break;
                    case TokKind.Var:
                        string lv = k.Text.ToLowerInvariant();
                        if (lv == "@@identity") sb.Append("tsql_identity()");
                        else if (ctx.Names != null && ctx.Names.Contains(lv))
                        {
                            int pos = ctx.Order.IndexOf(lv);
                            if (pos < 0) { ctx.Order.Add(lv); pos = ctx.Order.Count - 1; }
                            sb.Append('$').Append(pos + 1);
                        }
                        else sb.Append(k.Text);
                        break;
                    case TokKind.Punct:
                        if (k.Text == "(")
                        {
                            int close = Match(t, i, to);
                            sb.Append('(').Append(Emit(t, i + 1, close, ctx)).Append(close < to ? ")" : "");
                            i = close;
                        }
                        else sb.Append(k.Text);
                        break;
                    default:
                        sb.Append(k.Text);
                        break;
                }
                if (k.Significant) lastWord = null;
            }
            if (limit != null) sb.Append(" limit ").Append(limit);
            return sb.ToString();
        }

        /// <summary>A bracketed name: plain identifiers unquoted (folded to lower case), others double-quoted.</summary>
        private static string Ident(string name)
        {
            if (Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$")) return name;
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>CAST(expr AS type): T-SQL type names mapped; datetime goes through tsql_datetime().</summary>
        private static string EmitCast(List<Tok> t, int from, int to, RewriteContext ctx)
        {
            int depth = 0, asAt = -1;
            for (int i = from; i < to; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
                else if (depth == 0 && t[i].Kind == TokKind.Word && t[i].Is("as")) asAt = i;
            }
            if (asAt < 0) return "cast(" + Emit(t, from, to, ctx) + ")";
            string expr = Emit(t, from, asAt, ctx);
            string type = Text(t, asAt + 1, to).Trim();
            if (IsDateTime(type)) return "tsql_datetime(" + expr + ")";
            return "cast(" + expr + " as " + MapType(type) + ")";
        }

        /// <summary>CONVERT(type, expr[, style]): styles of dates go through tsql_datestyle()/tsql_parsedate().</summary>
        private static string EmitConvert(List<Tok> t, int from, int to, RewriteContext ctx)
        {
            List<int[]> a = Args(t, from, to);
            if (a.Count < 2) return "convert(" + Emit(t, from, to, ctx) + ")";
            string type = Text(t, a[0][0], a[0][1]).Trim();
            string expr = Emit(t, a[1][0], a[1][1], ctx);
            string style = a.Count > 2 ? Emit(t, a[2][0], a[2][1], ctx).Trim() : null;
            if (IsDateTime(type))
                return style == null ? "tsql_datetime(" + expr + ")" : "tsql_parsedate(" + expr + ", " + style + ")";
            string pgType = MapType(type);
            if (style != null && Regex.IsMatch(pgType, "^(var)?char|^text", RegexOptions.IgnoreCase))
                return "cast(tsql_datestyle(" + expr + ", " + style + ") as " + pgType + ")";
            return "cast(" + expr + " as " + pgType + ")";
        }

        private static bool IsDateTime(string type)
        {
            return Regex.IsMatch(type, @"^\[?(datetime|smalldatetime|datetime2)\]?\s*(\(\s*\d+\s*\))?$", RegexOptions.IgnoreCase);
        }

        /// <summary>T-SQL type name to PostgreSQL.</summary>
        public static string MapType(string type)
        {
            string t = Regex.Replace(type.Trim().Replace("[", "").Replace("]", ""), @"\s+", "").ToLowerInvariant();
            if (Regex.IsMatch(t, @"^n?varchar\(max\)$") || t == "ntext" || t == "text") return "text";
            if (t.StartsWith("nvarchar")) return t.Substring(1);
            if (t.StartsWith("nchar")) return t.Substring(1);
            if (t == "money" || t == "smallmoney") return "numeric(19,4)";
            if (t == "tinyint") return "smallint";
            if (t == "bit") return "boolean";
            if (t == "float") return "float8";
            if (t == "real") return "float4";
            if (t == "uniqueidentifier") return "uuid";
            if (t.StartsWith("varbinary") || t.StartsWith("binary") || t == "image") return "bytea";
            return t;
        }

        #endregion

        #region Statements

        /// <summary>BEGIN/COMMIT/ROLLBACK [TRAN[SACTION]] [name], optionally behind IF @@TRANCOUNT > 0.</summary>
        public static string TransactionVerb(List<Tok> sig)
        {
            int i = 0;
            if (sig.Count > 4 && sig[0].Is("if") && sig[1].Is("@@trancount")) i = 4;
            if (i >= sig.Count) return null;
            string v = sig[i].Text.ToLowerInvariant();
            bool tran = i + 1 < sig.Count && Regex.IsMatch(sig[i + 1].Text, "^tran(saction)?$", RegexOptions.IgnoreCase);
            if (v == "begin" && tran) return "begin";
            if ((v == "commit" || v == "rollback") && (sig.Count == i + 1 || tran || sig[i + 1].Is("work"))) return v;
            if (v == "save" && tran) return "save";
            return null;
        }

        /// <summary>Parses <c>exec[ute] [@rc =] Name @a = 1, 'x', N'y', NULL</c> (literals only, as in T-SQL);
        /// returns the procedure name (last part, no brackets) and adds the arguments in text form; an @name argument
        /// takes its value from the sp_executesql parameters.</summary>
        public static string ParseExec(List<Tok> toks, List<ProcArg> args, Dictionary<string, string> values)
        {
            List<Tok> t = new List<Tok>();
            foreach (Tok k in toks) if (k.Kind != TokKind.Comment) t.Add(k);
            int i = NextSig(t, -1, t.Count) + 1;      // after EXEC
            int j = NextSig(t, i - 1, t.Count);
            if (j + 1 < t.Count && t[j].Kind == TokKind.Var && t[NextSig(t, j, t.Count)].Text == "=")
                i = NextSig(t, j, t.Count) + 1;        // skip "@rc ="
            string name = null;
            i = NextSig(t, i - 1, t.Count);
            while (i < t.Count && (t[i].Kind == TokKind.Word || t[i].Kind == TokKind.Bracket || t[i].Kind == TokKind.Quoted || t[i].Text == "."))
            {
                if (t[i].Text != ".")
                    name = t[i].Kind == TokKind.Word ? t[i].Text : t[i].Text.Substring(1, t[i].Text.Length - 2);
                i++;
            }
            if (!TSql.HasSignificant(t.GetRange(i, t.Count - i))) return name;
            foreach (int[] r in Args(t, i, t.Count))
            {
                List<Tok> a = Sig(t.GetRange(r[0], r[1] - r[0]));
                if (a.Count == 0) continue;
                ProcArg arg = new ProcArg();
                int v = 0;
                if (a.Count > 2 && a[0].Kind == TokKind.Var && a[1].Text == "=")
                {
                    arg.Name = a[0].Text;
                    v = 2;
                }
                int e = a.Count;
                if (e - 1 > v && (a[e - 1].Is("output") || a[e - 1].Is("out"))) { arg.Output = true; e--; }
                if (a[v].Kind == TokKind.Str || a[v].Kind == TokKind.NStr) arg.Value = Unquote(a[v]);
                else if (a[v].Is("null")) arg.Value = null;
                else if (a[v].Kind == TokKind.Var && values != null && values.ContainsKey(a[v].Text.ToLowerInvariant()))
                    arg.Value = values[a[v].Text.ToLowerInvariant()];
                else arg.Value = Text(a, v, e);     // number, -number
                args.Add(arg);
            }
            return name;
        }

        #endregion
    }
}
