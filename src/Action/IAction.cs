/*
 * Contract for an action driven through begin, end, sleep, wakeup and update calls.
 */
using System;

namespace Action
{
public interface IAction
{
	void BeginAction();
	void EndAction();
	void SleepAction();
	void WakeupAction();
	bool UpdateAction();
}
}
