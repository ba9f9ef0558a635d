/*
 * Keeps a row of quest lines, each a GameObject whose child Task and Text show one task.
 * Statistic.CurrentTasks holds one task id per line by index, with -1 meaning empty; Start fills
 * it on the first run and instantiates the tasks. CompleteCompletedTasksAndAddNewTasks pays each
 * finished task's reward, removes it and slides its line out. After a delay it picks a new task,
 * saves and slides the line back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TaskManager : MonoBehaviour {

	[SerializeField]
	private List<Task> tasks = new List<Task>();

	[SerializeField]
	private List<GameObject> currentTasksContainer = new List<GameObject>();
	#region getters

	public List<Task> Tasks {
		get {
			return tasks;
		}
	}

	public List<GameObject> CurrentTasksContainer {
		get {
			return currentTasksContainer;
		}
	}

	#endregion

	public void UpdateTasksText() {
		foreach(var field in currentTasksContainer) {
			var task = field.GetComponentInChildren<Task>();

			if(task == null) continue;

			field.GetComponentInChildren<Text>().text = string.Format("{0} <color=\"#FFD952\">+{1}</color>", task.Description, task.Reward);
		}
	}
	/// <summary>
	/// Shuffles the pool first, so the result is random among the tasks CanAdd accepts; null when
	/// none qualifies.
	/// </summary>
	public Task GetTask() {
		ShuffleTasks();
		foreach(var task in tasks) {
			if(task.CanAdd()) return task;
		}

		return null;
	}

	public bool CheckForCompletedTask() {
		foreach(var field in currentTasksContainer) {
			var task = field.GetComponentInChildren<Task>();

			if(task == null) continue;

			if(task.IsCompleted()) {
				return true;
			}
		}

		return false;
	}

	public void CompleteCompletedTasksAndAddNewTasks() {
		foreach(var field in currentTasksContainer) {
			var oldTask = field.GetComponentInChildren<Task>();

			if(oldTask == null) continue;

			if(oldTask.IsCompleted()) {
				// The saved slot of this task's id, so the delayed replacement writes to that same
				// slot.
				var index = Statistic.statistic.CurrentTasks.FindIndex(x => x == oldTask.Id);

				Statistic.statistic.CoinsCount += oldTask.Reward;
				Statistic.statistic.CompletedTasks.Add(oldTask.Id);

				// Removed at once, so later lookups on this line, such as CheckForCompletedTask,
				// no longer find it before the replacement arrives.
				DestroyImmediate(oldTask);

				field.GetComponent<Animator>().Play("QuestLine_LeftMove");
				StartCoroutine(CompleteWithAnimation(field, index, 1.5f));
			}
		}
	}

	// Use this for initialization
	void Start () {
		if(Statistic.statistic.CurrentTasks.Count == 0) {
			Debug.Log(currentTasksContainer.Count);
			for(var i = 0; i < currentTasksContainer.Count; i++) {
				var newTask = GetTask();
				// -1, an id no task has, leaves the line empty when fewer tasks can be offered.
				Statistic.statistic.CurrentTasks.Add(newTask != null ? newTask.Id : -1);
			}
		}

		// A line without a child Task gets the task whose id is saved at the same index; -1 or an
		// unknown id clears its label.
		for(var i = 0; i < currentTasksContainer.Count; i++) {
			var task = currentTasksContainer[i].GetComponentInChildren<Task>();

			if(task == null) {
				SetTaskToContainer(currentTasksContainer[i], GetTaskWithId(Statistic.statistic.CurrentTasks[i]));
			}
		}
	}

	void ShuffleTasks() {
		for (var i = 0; i < tasks.Count; i++ ) {
			var temp = tasks[i];
			// Swaps each position with any random position; the int overload of Range excludes its
			// upper bound.
			var randomIndex = UnityEngine.Random.Range(0, tasks.Count);
			tasks[i] = tasks[randomIndex];
			tasks[randomIndex] = temp;
		}
	}

	Task GetTaskWithId(int id) {
		foreach(var x in tasks) {
			if(x.Id == id) return x;
		}

		return null;
	}

	void SetTaskToContainer(GameObject field, Task task) {
		if(task == null) {
			field.GetComponentInChildren<Text>().text = string.Empty;
			return;
		}

		Instantiate(task).transform.parent = field.transform;

		field.GetComponentInChildren<Text>().text = string.Format("{0} <color=\"#FFD952\">+{1}</color>", task.Description, task.Reward);
	}

	IEnumerator CompleteWithAnimation(GameObject panel, int index, float delayTime) {
		yield return new WaitForSeconds(delayTime);

		var newTask = GetTask();

		// With no task left to offer, the line stays empty (-1).
		Statistic.statistic.CurrentTasks[index] = newTask != null ? newTask.Id : -1;
		SetTaskToContainer(panel, newTask);
		Statistic.Save(null);
		panel.GetComponent<Animator>().Play("QuestLine_RightMove");
	}
}
