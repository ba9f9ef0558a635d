/*
 * Counts a streak of almost-dead taps reported by the scene's BlockGenerator. A basic tap resets
 * the streak, and reaching countToComplete marks the task completed.
 */
using UnityEngine;

public class AlmostDeadRow : Task
{
	[SerializeField] protected int countToComplete;

	protected BlockGenerator generator;
	protected int currentCount = 0;
	protected bool isCompleted = false;

	public override string Description 
	{
		get
		{
			return string.Format (Lang.GetString("task_almost_dead_rows"), countToComplete);
		}
	}

	void Start () 
	{
		generator = Object.FindObjectOfType<BlockGenerator> ();
		// These handlers are removed in OnDestroy, which relies on generator still being set.
		generator.BasicTap += ResetCount;
		generator.AlmostDeadTap += AddCount;
	}

	void OnDestroy ()
	{
		generator.BasicTap -= ResetCount;
		generator.AlmostDeadTap -= AddCount;
	}

	public override bool CanAdd()
	{
		return base.CanAdd ();
	}

	public override bool IsCompleted ()
	{
		if (isCompleted) {
			return true;
		} 
		else 
		{
			return false;
		}
	}


	void ResetCount()
	{
		currentCount = 0;
	}

	void AddCount()
	{
		currentCount++;
		if (currentCount >= countToComplete) {
			// The flag is never cleared. With countToComplete 3, three almost-dead taps complete
			// the task for good, and a later basic tap only resets currentCount.
			isCompleted = true;
		}
	}
}
