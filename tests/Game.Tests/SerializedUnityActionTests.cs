/*
 * Checks that SerializedUnityAction keeps handlers by target and method name. Two methods on one
 * component give one target, removing one method keeps the other, and Invoke calls the kept
 * handler with the action's name and source object.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SerializedUnityActionTests : GameTest
{
	public class Listener : MonoBehaviour
	{
		public List<string> Calls = new List<string>();
		void OnFirst(string name, GameObject source) { Calls.Add("first " + name + " " + source.name); }
		void OnSecond(string name, GameObject source) { Calls.Add("second " + name); }
	}

	[Fact]
	public void HandlersAreRebuiltByNameAndRemovedPerMethod()
	{
		GameObject go = new GameObject("bed");
		Listener listener = go.AddComponent<Listener>();
		SerializedUnityAction action = new SerializedUnityAction();
		action.SetNameAndSource("OnHealed", go);
		// The delegates are built by method name because the handlers are private.
		System.Action<string, GameObject> first = (System.Action<string, GameObject>)System.Delegate.CreateDelegate(typeof(System.Action<string, GameObject>), listener, "OnFirst");
		System.Action<string, GameObject> second = (System.Action<string, GameObject>)System.Delegate.CreateDelegate(typeof(System.Action<string, GameObject>), listener, "OnSecond");
		action.Add(first);
		action.Add(second);
		Assert.Single(action.Targets);
		action.Remove(second);
		Assert.True(action.Contains(first));
		Assert.False(action.Contains(second));

		action.Invoke();

		// Invoke passes the name and source set with SetNameAndSource.
		Assert.Equal(new[] { "first OnHealed bed" }, listener.Calls);
		action.Remove(first);
		Assert.Empty(action.Targets);
	}
}
