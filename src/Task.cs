/*
 * Base component for tasks, holding a serialized id, reward, prerequisite ids and a show-once
 * flag. CanAdd checks these against the saved statistic's completed and current task ids, and
 * subclasses supply Description and IsCompleted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class Task : MonoBehaviour {

	[SerializeField]
	protected int id;

	[SerializeField]
	protected List<int> needCompletedTasksId = new List<int>();

	[SerializeField]
	protected int reward;

	[SerializeField]
	protected bool isShowOnlyOnce = true;

	public int Id {
		get {
			return id;
		}
	}

	public int Reward {
		get {
			return reward;
		}
	}

	public List<int> NeedCompletedTasksId {
		get {
			return needCompletedTasksId;
		}
	}

	public bool IsShowOnlyOnce {
		get {
			return isShowOnlyOnce;
		}
	}

	public abstract string Description {
		get;
	}

	/// <summary>
	/// Fails when a show-once task is already completed, when any prerequisite id is not completed,
	/// or when the task is already current. An empty prerequisite list passes.
	/// </summary>
	public virtual bool CanAdd() {
		if(isShowOnlyOnce && Statistic.statistic.CompletedTasks.Contains(id))	return false;

		foreach(var x in needCompletedTasksId) {
			if(!Statistic.statistic.CompletedTasks.Contains(x)) return false;
		}

		if(Statistic.statistic.CurrentTasks.Contains(id)) return false;

		return true;
	}

	public abstract bool IsCompleted();
}
