/*
 * Turns script text into a flat list of commands with sequential Ids. Block comments are stripped
 * from the whole text first; then the text is split into lines and ParseCommands consumes one
 * statement at a time, moving the shared line index itself when a statement spans several lines.
 * Blocks inside choice and if statements are parsed by recursive calls into the same list, so a
 * block's commands sit between its start and end markers, and start and end commands are linked by
 * reference. Ids are assigned after all parsing as list position plus one, which the runner relies
 * on when it steps with Id + 1.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace QuavoTo.V1
{
    public class CommandParser
    {
        public CommandParser()
        {
        }

        public static List<Command> Parse(string text)
        {
            RemoveMultilineComments(ref text);

            // Lines keep any trailing carriage return; the later Trim calls remove it.
            string[] textArray = text.Split('\n');

            List<Command> commands = new List<Command>();

            for (int i = 0; i < textArray.Length; i++)
            {
                // ParseCommands may move i past a multi-line statement; the loop's own increment
                // then steps to the next unread line.
                ParseCommands(ref i, textArray, ref commands);
            }

            for (int i = 0; i < commands.Count; i++)
            {
                // For example, a ChoiceStart given Id 10 has its first choice at Id 11, because
                // the parser adds that choice right after it.
                commands[i].Id = i + 1;
            }

            return commands;
        }

        /// <summary>
        /// Splits an argument list on commas. Unquoted parts lose leading whitespace only. A part
        /// that starts with a quote is joined with the following parts until one ends with a quote,
        /// and the quotes are dropped. Example: a quoted a, b followed by c splits into three
        /// pieces and yields two arguments, the text a, b and c.
        /// </summary>
        static void ParseArgs(string s, List<string> result)
        {
            var v = s.Split(',');
            for (var i = 0; i < v.Length; i++)
            {
                var p = v[i].TrimStart();
                if (p.Length == 0 || p[0] != '"')
                {
                    result.Add(p);
                }
                else
                {
                    p = p.Substring(1);
                    var q = p.TrimEnd();
                    if (q.Length > 0 && q[q.Length - 1] == '"')
                    {
                        // The whole quoted value was in one piece; p still ends with the closing
                        // quote, so it is cut at the trimmed length.
                        result.Add(p.Substring(0, q.Length - 1));
                    }
                    else
                    {
                        // If no later piece ends with a quote, everything to the end is joined and
                        // kept as is.
                        while (++i < v.Length)
                        {
                            q = v[i].TrimEnd();
                            if (q.Length > 0 && q[q.Length - 1] == '"')
                            {
                                p += ',';
                                p += v[i].Substring(0, q.Length - 1);
                                break;
                            }
                            else
                            {
                                p += ',';
                                p += v[i];
                            }
                        }
                        result.Add(p);
                    }
                }
            }
        }

        // コマンド解析

        static void ParseCommands(ref int i, string[] textArray, ref List<Command> commands)
        {
            // Parses the statement at textArray[i] and appends its commands. Statements that read
            // further lines leave i on the last line they consumed. Those that peek one line ahead
            // and find no brace step i back, so the caller's increment lands on the next unread
            // line.
            string line = textArray[i];

            RemoveLineComment(ref line);

            line = line.Trim();
            if (line.Length == 0)
            {
                return;
            }

            // For lines starting with @, charId is the first space, which splits the character
            // name from the function; an @ line with no space is dropped. Other lines use 0.
            int charId = line[0] == '@' ? line.IndexOf(' ') : 0;
            if (charId < 0)
            {
                return;
            }

            List<string> args = new List<string>();
            // paran is 0 only when a non-@ line starts with '(', which marks a text line. For @
            // lines the search starts at the space, so it is never 0.
            int paran = line.IndexOf('(', charId);

            // テキストシーケンス
            if (paran == 0)
            {
                string nickName = string.Empty;

                // The form is (name) text. Without a closing parenthesis the name stays empty and
                // end is -1, so the whole line, parenthesis included, becomes the text.
                int end = line.IndexOf(')', paran);
                if (end >= 0)
                {
                    nickName = line.Substring(paran + 1, end - paran - 1).TrimStart();
                    if (nickName.Length > 0 && nickName[0] == '"')
                    {
                        var trimmed = nickName.TrimEnd();
                        // A quoted name that contains ')' was cut short, so the code rescans for
                        // the closing quote. Example: for ("a)b") text, the first ')' gives the
                        // piece "a, the quote search finds the second quote, the name becomes a)b,
                        // and end moves to the ')' after it.
                        if (trimmed.Length > 1 && trimmed[trimmed.Length - 1] != '"')
                        {
                            end = line.IndexOf('"', end);
                            if (end > 0)
                            {
                                var nameStart = line.IndexOf('"') + 1;
                                nickName = line.Substring(nameStart, end - nameStart);
                                end = line.IndexOf(')', end);
                            }

                            if (end < 0)
                            {
                                UnityEngine.Debug.Log("Invalid line in script: " + line);
                                return;
                            }
                        }
                        else
                        {
                            // A properly quoted name such as "Bob" becomes Bob.
                            nickName = trimmed.Trim(new char[] { '"' });
                        }
                    }
                }

                // 複数行テキスト
                if (++i < textArray.Length && textArray[i].Trim() == "{")
                {
                    // Each line up to the closing brace becomes its own ContentCommand with the
                    // same name. These lines are not stripped of // comments, and literal \n or ¥n
                    // sequences become real newlines.
                    while (++i < textArray.Length)
                    {
                        line = textArray[i].Trim();

                        // テキスト読み込み終了
                        if (line == "}")
                        {
                            break;
                        }

                        commands.Add(new ContentCommand()
                        {
                            NickName = nickName,
                            Text = line.Replace("\\n", System.Environment.NewLine).Replace("¥n", System.Environment.NewLine)
                        });
                    }
                }
                else
                {
                    // Undoes the look-ahead, since the next line was not a brace and must be read
                    // again by the caller.
                    i -= 1;
                    commands.Add(new ContentCommand()
                    {
                        NickName = nickName,
                        Text = line.Substring(end + 1).Replace("\\n", System.Environment.NewLine).Replace("¥n", System.Environment.NewLine)
                    });
                }

                return;
            }
            else if (paran > 0)
            {
                // Arguments run from the first '(' to the last ')', so nested parentheses stay
                // inside the argument text. Without a ')' no arguments are read.
                var cp = line.LastIndexOf(')');
                if (cp >= 0)
                {
                    ParseArgs(line.Substring(paran + 1, cp - paran - 1), args);
                }

                // From here on, line holds only the statement name, or for @ lines the name and
                // the function.
                line = line.Substring(0, paran).TrimEnd();
            }

            if (charId > 0)
            {
                // Example: @Alice smile(1, 2) has charId 6 and gives Name Alice, FuncName smile
                // and the args 1 and 2.
                commands.Add(new CharacterCommand()
                {
                    Name = line.Substring(1, charId - 1),
                    FuncName = line.Substring(charId + 1),
                    Args = args
                });

                return;
            }

            if (line.Equals("wait_input"))
            {
                commands.Add(new WaitCommand() { WaitForInput = true });
                return;
            }

            if (line.Equals("wait"))
            {
                var waitCommand = new WaitCommand();

                if (args.Count > 0)
                {
                    // A missing or unparsable number leaves Time at 0, since TryParse writes 0 on
                    // failure.
                    float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out waitCommand.Time);
                }

                commands.Add(waitCommand);
                return;
            }

            if (line.Equals("purchase"))
            {
                // Without a non-empty key, purchase matches no later keyword and ends up as a
                // FuncCommand named purchase.
                if (args.Count > 0 && !string.IsNullOrEmpty(args[0]))
                {
                    commands.Add(new PurchaseCommand() { key = args[0] });
                    return;
                }
            }

            if (line.Equals("choice_restart"))
            {
                // Walks backwards to the nearest ChoiceStart whose block is still open. Each
                // ChoiceEnd seen first marks a finished choice block, and depth skips that many
                // starts. If none is found, choiceStart stays null.
                var choiceRestart = new ChoiceRestartCommand();
                int k = commands.Count - 1;
                var depth = 0;
                for (; k >= 0; k--)
                {
                    if (commands[k].GetType() == typeof(ChoiceStartCommand))
                    {
                        if (depth > 0)
                        {
                            depth--;
                            continue;
                        }

                        choiceRestart.choiceStart = (ChoiceStartCommand)commands[k];
                        break;
                    }
                    else if (commands[k].GetType() == typeof(ChoiceEndCommand))
                    {
                        depth++;
                    }
                }

                commands.Add(choiceRestart);
                return;
            }

            if (line.Equals("clear"))
            {
                commands.Add(new ClearCommand());
                return;
            }

            if (line.Equals("set_expression"))
            {
                // Without arguments nothing is added.
                if (args.Count > 0)
                {
                    commands.Add(new SetExpressionCommand()
                    {
                        Expression = args[0],
                    });
                }
                return;
            }

            if (line.Equals("if"))
            {
                var start = new ConditionStartCommand();
                commands.Add(start);
                // Steps back so that the loop's first pass, which only builds the first condition,
                // leaves i on the if line again.
                i -= 1;

                while (++i < textArray.Length)
                {
                    // The first pass builds the condition from the if's own argument. Later passes
                    // read the line after a closing brace and accept it only as an else branch.
                    if (start.conditions.Count == 0)
                    {
                        var cc = new ConditionCommand();

                        if (args.Count > 0)
                        {
                            cc.Expression = args[0];
                        }

                        start.conditions.Add(cc);
                        commands.Add(cc);
                    }
                    else
                    {
                        line = textArray[i].Trim();
                        if (line.Length == 0)
                        {
                            continue;
                        }

                        // Matches any line beginning with else. A plain else gets the expression
                        // "1"; one with parentheses takes the text inside, with quotes trimmed;
                        // any other text leaves Expression null.
                        if (string.Compare(line, 0, "else", 0, 4) == 0)
                        {
                            var cc = new ConditionCommand();

                            if (line.Length > 4)
                            {
                                paran = line.IndexOf('(');
                                var paranEnd = line.LastIndexOf(')');
                                if (paran > 0 && paranEnd > paran)
                                {
                                    paran += 1;
                                    cc.Expression = line.Substring(paran, paranEnd - paran).Trim(new char[] { '"' }).Trim();
                                }
                            }
                            else
                            {
                                cc.Expression = "1";
                            }

                            start.conditions.Add(cc);
                            commands.Add(cc);
                        }
                        else
                        {
                            // Not an else, so the branch chain is over; step back and leave this
                            // line to the caller.
                            i--;
                            break;
                        }
                    }

                    // Every branch needs a brace block on the next line; otherwise the if closes
                    // here.
                    if (++i >= textArray.Length || textArray[i].Trim() != "{")
                    {
                        i--;
                        break;
                    }

                    // Nested statements are parsed recursively into the same list, so they sit
                    // between this condition and the next.
                    while (++i < textArray.Length)
                    {
                        if (textArray[i].Trim() == "}")
                        {
                            break;
                        }

                        ParseCommands(ref i, textArray, ref commands);
                    }
                }

                // The parser always sets Clear, so the runner resets scene state after every if
                // block.
                var end = new ConditionEndCommand() { Clear = true };
                start.conditions.ForEach(C => C.conditionEnd = end);
                start.conditionEnd = end;
                commands.Add(end);
                return;
            }

            if (line.Equals("choice"))
            {
                // Without a brace on the next line, the choice statement adds nothing.
                if (++i >= textArray.Length || textArray[i].Trim() != "{")
                {
                    i--;
                    return;
                }

                var start = new ChoiceStartCommand();
                foreach (var arg in args)
                {
                    // Only the argument objects is recognised; it makes the runner pick by
                    // clicking canvas objects instead of opening a question.
                    if (arg == "objects")
                    {
                        start.useObjects = true;
                    }
                }
                commands.Add(start);

                while (++i < textArray.Length)
                {
                    line = textArray[i].Trim();
                    if (line == "}")
                    {
                        break;
                    }

                    if (line.Length == 0)
                    {
                        continue;
                    }

                    var choice = new ChoiceCommand();

                    // Text before @if is shown, and the text inside the following parentheses
                    // becomes Key. Example: Go left @if(key1) gives Text Go left and Key key1.
                    var ifpos = line.IndexOf("@if");
                    if (ifpos >= 0)
                    {
                        choice.Text = line.Substring(0, ifpos).Trim();
                        var exIndex = line.IndexOf('(', ifpos);
                        if (exIndex >= 0)
                        {
                            var exLast = line.IndexOf(')', exIndex);
                            if (exLast >= 0)
                            {
                                choice.Key = line.Substring(exIndex + 1, exLast - exIndex - 1).Trim();
                            }
                        }
                    }
                    else
                    {
                        choice.Text = line;
                    }

                    commands.Add(choice);
                    start.choices.Add(choice);

                    // 選択肢の実行ブロック
                    if (++i >= textArray.Length || textArray[i].Trim() != "{")
                    {
                        // A choice without a brace block; step back so the next line is read as
                        // the next choice.
                        i--;
                        continue;
                    }

                    while (++i < textArray.Length)
                    {
                        line = textArray[i].Trim();

                        // 選択肢の実行終了
                        if (line == "}")
                        {
                            break;
                        }

                        ParseCommands(ref i, textArray, ref commands);
                    }
                }

                // All choices and the start share one end command, which the runner jumps to when
                // a block runs into the next choice.
                var end = new ChoiceEndCommand() { Clear = true };
                start.choices.ForEach(C => C.choiceEnd = end);
                start.choiceEnd = end;
                commands.Add(end);
                return;
            }

            // Any other statement, such as name(args) or a bare word, becomes a FuncCommand that
            // responders handle at run time.
            commands.Add(new FuncCommand()
            {
                Name = line,
                Args = args
            });
        }

        private static void RemoveMultilineComments(ref string text)
        {
            int start;
            while ((start = text.IndexOf("/*")) >= 0)
            {
                int end = text.IndexOf("*/", start);
                text = text.Remove(start, (end < 0 ? text.Length : end + 2) - start);
            }
        }

        private static void RemoveLineComment(ref string line)
        {
            // Everything from the first // on is dropped, wherever it appears in the line.
            int pos = line.IndexOf("//");
            if (pos >= 0)
            {
                line = line.Substring(0, pos);
            }
        }
    }
}
