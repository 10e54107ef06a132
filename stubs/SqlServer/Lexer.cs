// Stand-in for SQL Server (stubs/SqlServer): splits T-SQL into tokens and statements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    enum TokenKind { Word, Variable, String, Number, Symbol }

    class Token
    {
        public TokenKind Kind;
        public string Text;
        public int Start, End;
        public bool Unicode;

        /// <summary>
        /// The word without brackets, for keywords and names.
        /// </summary>
        public string Name
        {
            get { return Kind == TokenKind.Word && Text.StartsWith("[") ? Text.Substring(1, Text.Length - 2).Replace("]]", "]") : Text; }
        }

        public bool Is(string word)
        {
            return Kind == TokenKind.Word && !Text.StartsWith("[") && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSymbol(string symbol)
        {
            return Kind == TokenKind.Symbol && Text == symbol;
        }

        /// <summary>
        /// The string literal's value.
        /// </summary>
        public string StringValue
        {
            get { return Text.Substring(Unicode ? 2 : 1, Text.Length - (Unicode ? 3 : 2)).Replace("''", "'"); }
        }
    }

    static class Lexer
    {
        public static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    // Block comments end at the first closing mark here, and an unclosed one
                    // silently swallows the rest of the text; SQL Server lets block comments nest,
                    // so an inner closing mark does not end the outer comment, and it reports a
                    // missing end-comment mark as an error.
                    int close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = close < 0 ? n : close + 2;
                    continue;
                }
                int start = i;
                Token t = new Token { Start = start };
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    t.Kind = TokenKind.String;
                    t.Unicode = true;
                    i = EndOfString(sql, i + 1);
                }
                else if (c == '\'')
                {
                    t.Kind = TokenKind.String;
                    i = EndOfString(sql, i);
                }
                else if (c == '[')
                {
                    t.Kind = TokenKind.Word;
                    i++;
                    while (i < n && !(sql[i] == ']' && !(i + 1 < n && sql[i + 1] == ']'))) i += sql[i] == ']' ? 2 : 1;
                    i++;
                }
                else if (c == '"')
                {
                    t.Kind = TokenKind.Word;
                    // A double-quoted name always becomes a word ending at the next double quote,
                    // so a doubled quote inside it splits the token. In SQL Server, a doubled
                    // quote inside a double-quoted identifier stands for one quote, and with
                    // QUOTED_IDENTIFIER OFF double quotes delimit a string literal instead.
                    int close = sql.IndexOf('"', i + 1);
                    i = close < 0 ? n : close + 1;
                }
                else if (c == '@')
                {
                    t.Kind = TokenKind.Variable;
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    // A number in exponent form with a sign, such as 1E-5, ends at the sign here
                    // and becomes two tokens; SQL Server reads it as one float literal.
                    t.Kind = TokenKind.Number;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    t.Kind = TokenKind.Word;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
                }
                else
                {
                    t.Kind = TokenKind.Symbol;
                    string two = i + 1 < n ? sql.Substring(i, 2) : "";
                    // Only these pairs join into one symbol, so the compound operators such as +=,
                    // -= and *=, and the comparisons !< and !>, come out as two tokens here, while
                    // SQL Server reads each as one operator.
                    i += two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" ? 2 : 1;
                }
                t.End = i;
                t.Text = sql.Substring(start, i - start);
                tokens.Add(t);
            }
            return tokens;
        }

        static int EndOfString(string sql, int quote)
        {
            int i = quote + 1;
            while (i < sql.Length)
            {
                if (sql[i] == '\'')
                {
                    if (i + 1 < sql.Length && sql[i + 1] == '\'') { i += 2; continue; }
                    return i + 1;
                }
                i++;
            }
            // A string literal with no closing quote runs to the end of the text without an error;
            // SQL Server rejects it with an unclosed quotation mark error.
            return sql.Length;
        }

        public static string Join(List<Token> tokens, int from, int to)
        {
            StringBuilder text = new StringBuilder();
            for (int i = from; i < to; i++)
            {
                if (i > from) text.Append(' ');
                text.Append(tokens[i].Text);
            }
            return text.ToString();
        }
    }

    abstract class Statement { }

    class SimpleStatement : Statement
    {
        public List<Token> Tokens;
        public string Text;
    }

    class IfStatement : Statement
    {
        public List<Token> Condition;
        public Statement Then, Else;
    }

    class BlockStatement : Statement
    {
        public List<Statement> Body = new List<Statement>();
    }

    class CreateProcedureStatement : Statement
    {
        public string Name;
        public List<Token> Parameters;
        public string Body;
    }

    /// <summary>
    /// Groups tokens into statements: T-SQL needs no separators, so a statement ends where a
    /// keyword that starts another one stands outside parentheses.
    /// </summary>
    class StatementParser
    {
        static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "IF", "ELSE", "BEGIN", "END",
            "DECLARE", "SET", "EXEC", "EXECUTE", "USE", "RETURN", "RAISERROR", "PRINT", "COMMIT", "ROLLBACK",
            "WHILE", "TRUNCATE", "GRANT", "DENY", "REVOKE", "THROW", "SAVE", "ENABLE", "DISABLE"
        };

        readonly List<Token> tokens;
        readonly string sql;
        int pos;

        public StatementParser(string sql)
        {
            this.sql = sql;
            tokens = Lexer.Tokenize(sql);
        }

        public List<Statement> ParseAll()
        {
            List<Statement> result = new List<Statement>();
            while (pos < tokens.Count)
            {
                Statement s = ParseOne();
                if (s != null) result.Add(s);
            }
            return result;
        }

        Statement ParseOne()
        {
            while (pos < tokens.Count && tokens[pos].IsSymbol(";")) pos++;
            if (pos >= tokens.Count) return null;
            Token first = tokens[pos];
            if (first.Is("IF"))
            {
                pos++;
                int start = pos;
                SkipUntilStarter(start, true);
                IfStatement s = new IfStatement { Condition = tokens.GetRange(start, pos - start) };
                s.Then = ParseOne();
                while (pos < tokens.Count && tokens[pos].IsSymbol(";")) pos++;
                if (pos < tokens.Count && tokens[pos].Is("ELSE"))
                {
                    pos++;
                    s.Else = ParseOne();
                }
                return s;
            }
            // BEGIN DISTRIBUTED TRANSACTION is not in this list, so it opens a block here; in SQL
            // Server it starts a transaction, like BEGIN TRAN.
            if (first.Is("BEGIN") && !(pos + 1 < tokens.Count && (tokens[pos + 1].Is("TRAN") || tokens[pos + 1].Is("TRANSACTION") || tokens[pos + 1].Is("TRY") || tokens[pos + 1].Is("CATCH"))))
            {
                pos++;
                BlockStatement block = new BlockStatement();
                while (pos < tokens.Count && !tokens[pos].Is("END"))
                {
                    Statement s = ParseOne();
                    if (s != null) block.Body.Add(s);
                }
                pos++;
                return block;
            }
            if (first.Is("CREATE") && pos + 1 < tokens.Count && (tokens[pos + 1].Is("PROCEDURE") || tokens[pos + 1].Is("PROC")))
            {
                pos += 2;
                int nameStart = pos;
                pos++;
                while (pos + 1 < tokens.Count && tokens[pos].IsSymbol(".")) pos += 2;
                string name = string.Join(".", tokens.GetRange(nameStart, pos - nameStart).Where(t => !t.IsSymbol(".")).Select(t => t.Name));
                int paramStart = pos;
                while (pos < tokens.Count && !tokens[pos].Is("AS")) pos++;
                CreateProcedureStatement proc = new CreateProcedureStatement { Name = name, Parameters = tokens.GetRange(paramStart, pos - paramStart) };
                proc.Body = pos + 1 < tokens.Count ? sql.Substring(tokens[pos + 1].Start) : "";
                pos = tokens.Count;
                return proc;
            }
            int from = pos;
            if (first.Is("CREATE") && pos + 1 < tokens.Count && tokens[pos + 1].Is("TRIGGER"))
                pos = tokens.Count - 1;
            pos++;
            SkipUntilStarter(from, false);
            return new SimpleStatement { Tokens = tokens.GetRange(from, pos - from), Text = sql.Substring(tokens[from].Start, tokens[pos - 1].End - tokens[from].Start) };
        }

        /// <summary>
        /// Moves pos to the next token, outside parentheses, that starts another statement.
        /// </summary>
        void SkipUntilStarter(int from, bool condition)
        {
            int depth = 0, caseDepth = 0;
            Token head = condition ? null : tokens[from];
            bool sawSet = false, sawValues = false, sawTo = false;
            for (; pos < tokens.Count; pos++)
            {
                Token t = tokens[pos];
                if (t.IsSymbol("(")) { depth++; continue; }
                if (t.IsSymbol(")")) { depth--; continue; }
                if (depth > 0) continue;
                if (t.IsSymbol(";")) return;
                if (t.Is("CASE")) { caseDepth++; continue; }
                if (caseDepth > 0)
                {
                    if (t.Is("END")) caseDepth--;
                    continue;
                }
                if (t.Is("VALUES")) sawValues = true;
                if (t.Is("TO") || t.Is("FROM")) sawTo = true;
                if (t.Kind != TokenKind.Word || !Starters.Contains(t.Text) || t.Text.StartsWith("[") || pos == from) continue;
                Token before = tokens[pos - 1];
                if (before.Is("ON") || before.Is("FOR") || before.Is("UNION") || before.Is("ALL") || before.Is("EXCEPT") || before.Is("INTERSECT") || before.IsSymbol("."))
                    continue;
                if (head != null)
                {
                    if (t.Is("SELECT") && head.Is("INSERT") && !sawValues) continue;
                    if (t.Is("SELECT") && (head.Is("CREATE") || head.Is("ALTER")) && tokens.Skip(from).Take(pos - from).Any(x => x.Is("VIEW"))) continue;
                    if (t.Is("SET") && head.Is("UPDATE") && !sawSet) { sawSet = true; continue; }
                    if ((t.Is("SET") || t.Is("ROLLBACK")) && head.Is("ALTER")) continue;
                    if ((head.Is("GRANT") || head.Is("DENY") || head.Is("REVOKE")) && (!sawTo || before.Is("TO") || before.Is("FROM") || before.IsSymbol(","))) continue;
                }
                return;
            }
        }
    }
}
