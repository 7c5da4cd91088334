/*
 * Contract for a queue that takes tasks, runs them and can force-end them.
 */
using UnityEngine;

public interface ITaskQueue {
	bool isEmpty {
		get;
	}
	void add(params ITask[] tasks);
	void add(TaskSystem.Tasks tasks);
	void execute();
	void forceEnd();
}
