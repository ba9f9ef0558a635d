/*
 * A task that completes once enough TopDownStickTap events come in a row from the scene's
 * BlockGenerator. ResetScore and DownGrowingTap both zero the count, and reaching countToComplete
 * latches completion.
 */
using UnityEngine;

public class TopDownStickRowTask : Task {

	[SerializeField]
	protected int countToComplete;

	protected BlockGenerator generator = null;

	protected int currentCount = 0;
	protected bool isCompleted = false;

	#region implemented abstract members of Task
	public override string Description {
		get {
			return string.Format(Lang.GetString("task_topdown_stick_rows"), countToComplete);
		}
	}
	#endregion

	void Start() {
		generator = FindObjectOfType<BlockGenerator>();
		generator.ResetScore += ResetCount;
		generator.DownGrowingTap += ResetCount;
		generator.TopDownStickTap += AddCount;
	}

	/// <summary>
	/// Removes the same handlers Start added, so the generator stops calling into this destroyed
	/// component.
	/// </summary>
	void OnDestroy() {
		generator.ResetScore -= ResetCount;
		generator.DownGrowingTap -= ResetCount;
		generator.TopDownStickTap -= AddCount;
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
			// For example, with countToComplete 3, three stick taps with no reset between them set
			// the flag.
			isCompleted = true;
		}
	}
}
