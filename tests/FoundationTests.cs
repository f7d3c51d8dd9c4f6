/*
 * Covers the formula evaluator's precedence, associativity and error cases, and the event
 * manager's add, raise and remove cycle.
 */
using System;
using GameEvents;
using Xunit;

public class FoundationTests
{
	/// <summary>
	/// The result 512 shows that ^ groups to the right: 3 ^ 2 = 9, then 2 ^ 9 = 512. An empty
	/// formula evaluates to 0.
	/// </summary>
	[Theory]
	[InlineData("1 + 2 * 3", 7)]
	[InlineData("(1 + 2) * 3", 9)]
	[InlineData("-100 / 4", -25)]
	[InlineData("2 ^ 3 ^ 2", 512)]
	[InlineData("", 0)]
	public void FormulasFollowPrecedence(string formula, double expected)
	{
		Assert.Equal(expected, Utils.StringToFormula.Eval(formula), 6);
	}

	[Fact]
	public void BadFormulasAreRejected()
	{
		Assert.Throws<FormatException>(() => Utils.StringToFormula.Eval("1 +"));
		Assert.Throws<FormatException>(() => Utils.StringToFormula.Eval("unknownName * 2"));
	}

	[Fact]
	public void EventsReachTheirListenersUntilRemoved()
	{
		EventManager events = new EventManager();
		int first = 0, second = 0;
		Action<ChangeNewState> firstListener = e => first++;
		Action<ChangeNewState> secondListener = e => second++;
		events.AddListener(firstListener);
		events.AddListener(secondListener);
		events.Raise(new ChangeNewState());
		events.RemoveListener(firstListener);
		events.Raise(new ChangeNewState());
		events.RemoveListener(secondListener);
		// After both listeners are removed, the third Raise reaches neither, so first counts one
		// raise and second counts two.
		events.Raise(new ChangeNewState());
		Assert.Equal(1, first);
		Assert.Equal(2, second);
	}
}
