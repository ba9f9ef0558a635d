/*
 * A task that completes once enough perfect taps come in a row. Start subscribes to the scene's
 * BlockGenerator, where PerfectTap raises the count and ResetCombo zeroes it. OnDestroy removes
 * both handlers. Reaching countToComplete sets the completion flag.
 */
using UnityEngine;

public class PerfectRowTask : Task {

	[SerializeField]
	protected int countToComplete;

	protected BlockGenerator generator = null;

	protected int currentCount = 0;
	protected bool isCompleted = false;

	#region implemented abstract members of Task
	public override string Description {
		get {
			return string.Format(Lang.GetString("task_perfect_rows"), countToComplete);
		}
	}
	#endregion

	void Start() {
		generator = FindObjectOfType<BlockGenerator>();
		generator.ResetCombo += ResetCount;
		generator.PerfectTap += AddCount;
	}

	void OnDestroy() {
		generator.ResetCombo -= ResetCount;
		generator.PerfectTap -= AddCount;
	}

	#region implemented abstract members of Task

	public override bool CanAdd ()
	{
		return base.CanAdd();
	}

	public override bool IsCompleted ()
	{
		if(isCompleted) return true;

		return false;
	}

	#endregion

	void ResetCount() {
		currentCount = 0;
	}

	void AddCount() {
		currentCount ++;

		if(currentCount >= countToComplete) {
			// Completion latches: a later ResetCombo zeroes the count but never clears
			// isCompleted.
			isCompleted = true;
		}
	}
}
