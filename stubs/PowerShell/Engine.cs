// Stands in for the PowerShell language engine: runs the script text the product sends (assignments, pipelines of
// cmdlets, foreach, quoted and expandable strings, $var.Member) and binds cmdlet parameters. Cmdlets come per family:
// each Cmdlets.<Family>.cs has a Register() that the static constructor of Cmdlets below calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    internal static partial class Cmdlets
    {
        internal sealed class Info { internal string[] Positional, Named; internal Action<Cmd> Body; }
        internal static readonly Dictionary<string, Info> Table = new Dictionary<string, Info>(StringComparer.OrdinalIgnoreCase);

        static Cmdlets()
        {
            RegisterCore();
            RegisterHyperV();
            RegisterExchange();
        }

        // spec: "<positional names>|<named names>", a name ending in '!' is a switch
        internal static void Add(string name, string spec, Action<Cmd> body, params string[] aliases)
        {
            string[] parts = spec.Split('|');
            Info info = new Info { Positional = parts[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), Named = parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), Body = body };
            foreach (string n in aliases.Concat(new[] { name })) Table[n] = info;
        }
    }

    // one cmdlet call: its bound parameters, pipeline input and output
    internal sealed class Cmd
    {
        internal readonly Dictionary<string, object> Params = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal List<object> Input;
        internal readonly List<object> Output = new List<object>();
        internal PSDataStreams Streams;

        internal object Obj(string name) { object v; Params.TryGetValue(name, out v); return v; }
        internal string Str(string name) { object v = Obj(name); return v == null ? null : v.ToString(); }
        internal bool Has(string name) { return Params.ContainsKey(name); }
        internal object Need(string name, object v)
        {
            if (v == null) throw new RuntimeException("Cannot bind argument to parameter '" + name + "' because it is null.");
            return v;
        }
        internal object Need(string name) { return Need(name, Obj(name)); }
        internal void WriteError(string message)
        {
            string action = Str("ErrorAction");
            // Only SilentlyContinue and Ignore change anything here; in PowerShell, -ErrorAction
            // Stop makes the error terminating, but in this stub the error is still just added to
            // the stream and the cmdlet goes on.
            if (string.Equals(action, "SilentlyContinue", StringComparison.OrdinalIgnoreCase) || string.Equals(action, "Ignore", StringComparison.OrdinalIgnoreCase)) return;
            Streams.Error.Add(new ErrorRecord(new RuntimeException(message)));
        }
    }

    internal static class Engine
    {
        internal enum K { Word, Var, Str, XStr, Param, Pipe, Semi, Assign, LParen, RParen, LBrace, RBrace }
        internal sealed class Tok { internal K Kind; internal string Text; internal string[] Members = new string[0]; }
        private sealed class Stmt { internal string Var; internal Tok Source; internal List<Stmt> Body; internal List<List<Tok>> Pipeline; }

        internal static List<object> RunScript(string script, Runspace rs, PSDataStreams streams)
        {
            List<Tok> toks = Lex(script);
            int i = 0;
            List<Stmt> block = ParseBlock(toks, ref i, false);
            List<object> output = new List<object>();
            Run(block, rs, streams, output);
            return output;
        }

        internal static List<object> RunCommand(string name, List<Tok> args, List<object> input, Runspace rs, PSDataStreams streams, List<KeyValuePair<string, object>> bound = null)
        {
            Cmdlets.Info info;
            if (!Cmdlets.Table.TryGetValue(name, out info))
                throw new RuntimeException("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program. Check the spelling of the name, or if a path was included, verify that the path is correct and try again.");
            Cmd c = new Cmd { Input = input, Streams = streams };
            int pos = 0;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i].Kind == K.Param)
                {
                    // A parameter name must match in full, and ErrorAction is the only common
                    // parameter accepted. PowerShell also takes an unambiguous prefix such as -Na
                    // for -Name, every common parameter, and the -Switch:$false form, all of which
                    // fail here.
                    string p = info.Named.Concat(info.Positional).Concat(new[] { "ErrorAction" }).FirstOrDefault(n => string.Equals(n.TrimEnd('!'), args[i].Text, StringComparison.OrdinalIgnoreCase));
                    if (p == null) throw new RuntimeException("A parameter cannot be found that matches parameter name '" + args[i].Text + "'.");
                    if (p.EndsWith("!")) { c.Params[p.TrimEnd('!')] = true; continue; }
                    if (i + 1 >= args.Count || args[i + 1].Kind == K.Param) throw new RuntimeException("Missing an argument for parameter '" + p + "'. Specify a parameter of type 'System.Object' and try again.");
                    c.Params[p] = Eval(args[++i], rs);
                }
                else
                {
                    object v = Eval(args[i], rs);
                    if (pos >= info.Positional.Length) throw new RuntimeException("A positional parameter cannot be found that accepts argument '" + v + "'.");
                    c.Params[info.Positional[pos++]] = v;
                }
            }
            // parameters given as objects (PSCommand.AddParameter/AddArgument); a switch takes the bool it is given
            foreach (KeyValuePair<string, object> b in bound ?? new List<KeyValuePair<string, object>>())
            {
                string p = b.Key == null ? (pos < info.Positional.Length ? info.Positional[pos++] : null) : info.Named.Concat(info.Positional).Concat(new[] { "ErrorAction", "Confirm!" }).FirstOrDefault(n => string.Equals(n.TrimEnd('!'), b.Key, StringComparison.OrdinalIgnoreCase));
                if (p == null) throw new RuntimeException(b.Key == null ? "A positional parameter cannot be found that accepts argument '" + b.Value + "'." : "A parameter cannot be found that matches parameter name '" + b.Key + "'.");
                c.Params[p.TrimEnd('!')] = p.EndsWith("!") ? (object)(!(b.Value is bool) || (bool)b.Value) : b.Value;
            }
            info.Body(c);
            return c.Output;
        }

        private static void Run(List<Stmt> block, Runspace rs, PSDataStreams streams, List<object> output)
        {
            foreach (Stmt s in block)
            {
                try
                {
                    if (s.Body != null)
                    {
                        object src = Eval(s.Source, rs);
                        foreach (object item in src == null ? new List<object>() : Items(src))
                        {
                            rs.Variables[s.Var] = item;
                            Run(s.Body, rs, streams, output);
                        }
                        continue;
                    }
                    List<object> data = null;
                    foreach (List<Tok> element in s.Pipeline)
                        data = element[0].Kind == K.Word ? RunCommand(element[0].Text, element.Skip(1).ToList(), data ?? new List<object>(), rs, streams) : Items(Eval(element[0], rs));
                    if (s.Var == null) output.AddRange(data);
                    else rs.Variables[s.Var] = data.Count == 0 ? null : data.Count == 1 ? data[0] : data.ToArray();
                }
                catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
                {
                    // a failing statement goes to the error stream and the script goes on, as in PowerShell
                    streams.Error.Add(new ErrorRecord(ex));
                }
            }
        }

        internal static List<object> Items(object v)
        {
            // Any IEnumerable but a string is split into items, so a hashtable or dictionary
            // becomes its entries. PowerShell passes a hashtable down the pipeline as one object.
            return v is IEnumerable && !(v is string) ? ((IEnumerable)v).Cast<object>().ToList() : new List<object> { v };
        }

        internal static object Member(object v, string name)
        {
            if (v == null) return null;
            if (v is IEnumerable && !(v is string)) return Items(v).Select(o => Member(o, name)).ToArray();
            object m;
            return (v as PSObject ?? new PSObject(v)).TryGetMember(name, out m) ? m : null;
        }

        private static object Eval(Tok t, Runspace rs)
        {
            switch (t.Kind)
            {
                case K.Var:
                    object v;
                    rs.Variables.TryGetValue(t.Text, out v);
                    foreach (string m in t.Members) v = Member(v, m);
                    return v;
                case K.XStr:
                    // Only plain $name is expanded inside double quotes. PowerShell also expands
                    // $(...) subexpressions and ${name}, which stay as literal text here, and
                    // "$x.Name" here expands $x followed by the text .Name, as in PowerShell.
                    return Regex.Replace(t.Text, @"\$(\w+)", m => { object x; rs.Variables.TryGetValue(m.Groups[1].Value, out x); return Convert.ToString(x); });
                case K.Str:
                case K.Word:
                    return t.Text;
            }
            throw new RuntimeException("Unexpected token '" + t.Text + "' in expression or statement.");
        }

        private static List<Stmt> ParseBlock(List<Tok> t, ref int i, bool inBraces)
        {
            List<Stmt> block = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].Kind == K.Semi) { i++; continue; }
                if (t[i].Kind == K.RBrace)
                {
                    if (!inBraces) throw new RuntimeException("Unexpected token '}' in expression or statement.");
                    i++;
                    return block;
                }
                block.Add(ParseStatement(t, ref i));
            }
            if (inBraces) throw new RuntimeException("Missing closing '}' in statement block or type definition.");
            return block;
        }

        private static Stmt ParseStatement(List<Tok> t, ref int i)
        {
            if (t[i].Kind == K.Word && t[i].Text.Equals("foreach", StringComparison.OrdinalIgnoreCase))
            {
                // foreach ($item in $source) { statements }
                i++;
                Expect(t, i++, K.LParen, "(");
                Tok item = Expect(t, i++, K.Var, "variable");
                if (i >= t.Count || !t[i].Text.Equals("in", StringComparison.OrdinalIgnoreCase)) throw new RuntimeException("Missing 'in' after variable in foreach loop.");
                Tok src = Expect(t, ++i, t.Count > i ? t[i].Kind : K.Var, "variable");
                i++;
                Expect(t, i++, K.RParen, ")");
                Expect(t, i++, K.LBrace, "{");
                return new Stmt { Var = item.Text, Source = src, Body = ParseBlock(t, ref i, true) };
            }
            Stmt s = new Stmt { Pipeline = new List<List<Tok>>() };
            if (t[i].Kind == K.Var && i + 1 < t.Count && t[i + 1].Kind == K.Assign) { s.Var = t[i].Text; i += 2; }
            while (true)
            {
                List<Tok> element = new List<Tok>();
                while (i < t.Count && t[i].Kind != K.Pipe && t[i].Kind != K.Semi && t[i].Kind != K.RBrace)
                {
                    if (t[i].Kind > K.Param || (element.Count > 0 && element[0].Kind != K.Word)) throw new RuntimeException("Unexpected token '" + t[i].Text + "' in expression or statement.");
                    element.Add(t[i++]);
                }
                if (element.Count == 0) throw new RuntimeException("An empty pipe element is not allowed.");
                s.Pipeline.Add(element);
                if (i < t.Count && t[i].Kind == K.Pipe) i++; else return s;
            }
        }

        private static Tok Expect(List<Tok> t, int i, K kind, string what)
        {
            if (i >= t.Count || t[i].Kind != kind) throw new RuntimeException("Missing '" + what + "' in foreach statement.");
            return t[i];
        }

        private static List<Tok> Lex(string s)
        {
            List<Tok> toks = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '\n' || c == ';') { toks.Add(new Tok { Kind = K.Semi, Text = ";" }); i++; }
                else if (char.IsWhiteSpace(c)) i++;
                else if ("|=(){}".IndexOf(c) >= 0) { toks.Add(new Tok { Kind = (K)("|_=(){}".IndexOf(c) + (int)K.Pipe), Text = c.ToString() }); i++; }
                else if (c == '\'' || c == '"')
                {
                    // '...' is literal ('' is a quote); "..." expands $variables and takes `x escapes
                    StringBuilder sb = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= s.Length) throw new RuntimeException("The string is missing the terminator: " + c + ".");
                        if (s[i] == c && i + 1 < s.Length && s[i + 1] == c) sb.Append(s[++i]);
                        else if (s[i] == c) break;
                        else if (c == '"' && s[i] == '`' && i + 1 < s.Length) { i++; sb.Append(s[i] == 'n' ? '\n' : s[i] == 't' ? '\t' : s[i]); }
                        else sb.Append(s[i]);
                    }
                    i++;
                    toks.Add(new Tok { Kind = c == '"' ? K.XStr : K.Str, Text = sb.ToString() });
                }
                else if (c == '$')
                {
                    int start = ++i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    // A variable name stops at the first character that is not a letter, digit or
                    // underscore, so $env:NAME lexes as the variable env followed by the word
                    // :NAME rather than reading an environment variable as PowerShell does.
                    Tok v = new Tok { Kind = K.Var, Text = s.Substring(start, i - start) };
                    List<string> members = new List<string>();
                    while (i + 1 < s.Length && s[i] == '.' && char.IsLetter(s[i + 1]))
                    {
                        start = ++i;
                        while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                        members.Add(s.Substring(start, i - start));
                    }
                    v.Members = members.ToArray();
                    toks.Add(v);
                }
                else
                {
                    // Everything else is a bare word kept as a string. A number such as 5 stays
                    // the string "5" rather than an integer, and # does not start a comment as it
                    // does in PowerShell.
                    int start = i;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && ";|(){}'\"".IndexOf(s[i]) < 0) i++;
                    string w = s.Substring(start, i - start);
                    bool param = w.Length > 1 && w[0] == '-' && char.IsLetter(w[1]);
                    toks.Add(new Tok { Kind = param ? K.Param : K.Word, Text = param ? w.Substring(1) : w });
                }
            }
            return toks;
        }
    }
}
