/*
 * Task judged by Statistic.statistic.MaxScore. It is offered while the best score lies in
 * [minScoreToAdd, countToComplete) and completed once the score reaches countToComplete.
 */
using UnityEngine;

public class BestScoreTask : Task
{
	[SerializeField] protected int countToComplete;
	[SerializeField] protected int minScoreToAdd;

	public override string Description {
		get {
			return string.Format (Lang.GetString ("task_best_score"), countToComplete);
		}
	}

	public override bool CanAdd()
	{
		// With minScoreToAdd 50 and countToComplete 100, a best score of 70 allows adding, while
		// 40 or 100 does not.
		if (base.CanAdd () && 
			Statistic.statistic.MaxScore < countToComplete &&
			Statistic.statistic.MaxScore >= minScoreToAdd) 
		{
			return true;
		} 
		else 
		{
			return false;
		}
	}

	public override bool IsCompleted()
	{
		if (Statistic.statistic.MaxScore >= countToComplete) 
		{
			return true;
		} 
		else 
		{
			return false;
		}
	}
}
