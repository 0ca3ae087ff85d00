/*
 * Parses one script that holds every command form and checks each command's printed text and
 * 1-based ID. It also checks the links the parser sets between condition and choice starts, their
 * branches and their ends. A last parse checks that a wait time reads the same under a
 * comma-decimal culture.
 */
using System;
using System.Globalization;
using System.Linq;
using QuavoTo.V1;
using Xunit;

public class CommandParserTests
{
	const string Script = @"/* a comment
over two lines */
// a line comment
bg(cafe, ""a, b"")
() Narration.\nNext line
(Mina) Hello, [name]. // cut here
(""A (B)"") Quoted speaker
(Mina)
{
First page
// kept: a page

Last page
}
@Mina show(smile, 2)
@Mina hide
@Nobody
wait(2)
wait_input
purchase(premium_gift)
purchase()
clear
set_expression(trust = 0)
set_expression
if(trust >= 3)
{
  (Mina) High.
}
else if(""trust == 2"")
{
  (Mina) Mid.
}
else
{
  (Mina) Low.
}
choice
{
  Stay
  {
    choice(objects)
    {
      cup
    }
    set_expression(trust = trust + 1)
    choice_restart
  }
  Bring her a gift @if(premium_gift)
  {
    (Mina) A gift?
  }
  Leave
}";

	[Fact]
	public void ParsesEveryScriptForm()
	{
		// The verbatim script carries the source file's own line endings, so they are folded to
		// "\n" before parsing.
		var cmds = CommandParser.Parse(Script.Replace("\r\n", "\n"));
		var nl = Environment.NewLine;
		// Each ToString begins "ID : n " with n counting from 1; only the text after the space
		// that follows n is compared, so "ID : 12 CLEAR" gives "CLEAR". The page block yields one
		// command per line, blank and "//" lines included, and @Nobody yields none.
		Assert.Equal(new[] {
			"bg(cafe,a, b)", "NARRATOR: Narration." + nl + "Next line", "Mina: Hello, [name].", "A (B): Quoted speaker",
			"Mina:First page", "Mina:// kept: a page", "Mina:", "Mina:Last page", "@Mina show(smile,2)", "@Mina hide()",
			"WAIT : 2", "WAIT INPUT", "PURCHASE : premium_gift", "purchase()", "CLEAR", "SET EXPRESSION : trust = 0 ",
			"CONDITION START", "CONDITION : trust >= 3 ", "Mina: High.", "CONDITION : trust == 2 ", "Mina: Mid.", "CONDITION : 1 ", "Mina: Low.",
			"CONDITION END(CLEAR)", "CHOICE START", "CHOICE : Stay KEY : NA ", "CHOICE START", "CHOICE : cup KEY : NA ", "CHOICE END(CLEAR)",
			"SET EXPRESSION : trust = trust + 1 ", "CHOICE RESTART", "CHOICE : Bring her a gift KEY : premium_gift", "Mina: A gift?",
			"CHOICE : Leave KEY : NA ", "CHOICE END(CLEAR)" },
			cmds.Select((c, i) => { var s = c.ToString(); Assert.StartsWith("ID : " + (i + 1) + " ", s); return s.Substring(s.IndexOf(' ', 5) + 1); }));

		// List indexes are zero-based and IDs are 1-based: cmds[16] is ID 17, so its branches
		// carry IDs 18, 20 and 22.
		var cond = (ConditionStartCommand)cmds[16];
		Assert.Equal(new[] { 18, 20, 22 }, cond.conditions.Select(c => c.Id));
		Assert.All(cond.conditions, c => Assert.Same(cmds[23], c.conditionEnd));
		ChoiceStartCommand outer = (ChoiceStartCommand)cmds[24], inner = (ChoiceStartCommand)cmds[26];
		Assert.Equal((false, true), (outer.useObjects, inner.useObjects));
		Assert.Equal(new[] { 26, 32, 34 }, outer.choices.Select(c => c.Id));
		Assert.Same(cmds[34], outer.choiceEnd);
		// The restart comes after the inner choice's end and links to the outer start.
		Assert.Same(outer, ((ChoiceRestartCommand)cmds[30]).choiceStart);
		Assert.Equal(2f, ((WaitCommand)cmds[10]).Time);

		// a fractional wait, read on a system whose locale writes decimals with a comma
		var culture = CultureInfo.CurrentCulture;
		// de-DE writes 1.5 as "1,5". The old culture is restored before the assertion, so a
		// failure cannot leave de-DE set.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		float time = ((WaitCommand)CommandParser.Parse("wait(1.5)")[0]).Time;
		CultureInfo.CurrentCulture = culture;
		Assert.Equal(1.5f, time);
	}
}
