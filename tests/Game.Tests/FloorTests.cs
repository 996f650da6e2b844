/*
 * Builds small scenes in code and checks game logic against them: pathing graphs of vertices and
 * edges registered and loaded as scene "t", the occupancy event of one vertex, and, inside a
 * loaded location with a game controller, the nurse's inventory, a converter and the interaction
 * controller. Vertices lie at z 0, so every distance the path tests rely on follows from the x and
 * y given.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The route graph, vertex occupancy, the nurse's items and a converter.
/// </summary>
public class FloorTests : GameTest
{
	static HH_PathingVertex Vertex(string name, float x, float y, Transform graph)
	{
		HH_PathingVertex v = Scenes.Object(name, graph, typeof(HH_PathingVertex)).GetComponent<HH_PathingVertex>();
		v.transform.position = new Vector3(x, y, 0);
		return v;
	}

	static HH_PathingEdge Edge(HH_PathingVertex a, HH_PathingVertex b, Transform graph)
	{
		// The edge is named after both vertices, as "AB"; which vertex goes in Vertex1 and which
		// in Vertex2 sets the direction an escalator runs.
		HH_PathingEdge edge = Scenes.Object(a.name + b.name, graph, typeof(HH_PathingEdge)).GetComponent<HH_PathingEdge>();
		edge.Vertex1 = a;
		edge.Vertex2 = b;
		return edge;
	}

	static string[] Names(HH_Path path)
	{
		// The path's vertices in order, the start first, as the asserts below read them.
		return path.list.Select(v => v.name).ToArray();
	}

	[Fact]
	public void PathsAreShortestByLengthAndTakeAnEscalatorOnlyFromItsStart()
	{
		Dictionary<string, HH_PathingVertex> v = new Dictionary<string, HH_PathingVertex>();
		EngineDriver.RegisterScene("t", () =>
		{
			Transform graph = Scenes.Object("Graph", null, typeof(HH_PathingGraph)).transform;
			v["A"] = Vertex("A", 0, 0, graph);
			v["B"] = Vertex("B", 100, 0, graph);
			v["C"] = Vertex("C", 50, 100, graph);
			v["D"] = Vertex("D", 200, 0, graph);
			HH_PathingEdge escalator = Edge(v["A"], v["B"], graph);
			escalator.isEscalator = true;
			escalator.EscalatorFrom1To2 = false;
			Edge(v["B"], v["D"], graph);
			Edge(v["A"], v["C"], graph);
			Edge(v["C"], v["D"], graph);
		});
		EngineDriver.LoadScene("t");

		// D to A: D-B-A is 100 + 100 = 200, while D-C-A is about 180 + 112 = 292, so the route
		// goes down the escalator from B to A.
		Assert.Equal(new[] { "D", "B", "A" }, Names(HH_PathingGraph.Instance.CalculatePath(v["D"], v["A"], false, false)));
		// A to D cannot take the escalator up from A to B, so only A-C-D remains.
		Assert.Equal(new[] { "A", "C", "D" }, Names(HH_PathingGraph.Instance.CalculatePath(v["A"], v["D"], false, false)));
	}

	[Fact]
	public void TheClosestStoppingPlaceSkipsVerticesWhereNobodyMayStop()
	{
		Dictionary<string, HH_PathingVertex> v = new Dictionary<string, HH_PathingVertex>();
		EngineDriver.RegisterScene("t", () =>
		{
			Transform graph = Scenes.Object("Graph", null, typeof(HH_PathingGraph)).transform;
			v["A"] = Vertex("A", 0, 0, graph);
			v["B"] = Vertex("B", 50, 0, graph);
			v["C"] = Vertex("C", 100, 0, graph);
			v["D"] = Vertex("D", 0, 150, graph);
			v["B"].canStopHere = false;
			Edge(v["A"], v["B"], graph);
			Edge(v["B"], v["C"], graph);
			Edge(v["A"], v["D"], graph);
		});
		EngineDriver.LoadScene("t");

		// B, 50 away, is passed through because nobody may stop there; C at 100 along A-B-C is
		// closer than D at 150, so the path ends at C.
		Assert.Equal(new[] { "A", "B", "C" }, Names(HH_PathingGraph.Instance.PathToClosestPassable(v["A"])));
	}

	[Fact]
	public void OnlyFreeingAnOccupiedVertexRaisesOnUnoccupied()
	{
		HH_PathingVertex vertex = new GameObject("V", typeof(HH_PathingVertex)).GetComponent<HH_PathingVertex>();
		int raised = 0;
		// The counter tells how often the event fires.
		vertex.OnUnoccupied += v => raised++;

		// Setting false on a free vertex, or true twice, must raise nothing; only the
		// true-to-false change counts.
		vertex.occupiedByPatient = false;
		vertex.occupiedByPatient = true;
		vertex.occupiedByPatient = true;
		Assert.Equal(0, raised);
		vertex.occupiedByPatient = false;
		vertex.occupiedByPatient = false;
		Assert.Equal(1, raised);
	}

	/// <summary>The location with a game controller beside it, woken but not started.</summary>
	static void Location()
	{
		EngineDriver.RegisterScene("t", () =>
		{
			Scenes.Object("HH_GameController", null, typeof(HH_GameController));
			Scenes.Object("tk2dUIManager", null, typeof(tk2dUIManager));
			LocationScene.Build();
		});
		EngineDriver.LoadScene("t");
	}

	static GameObject Item(string id, HH_Item.ItemType type)
	{
		// Each call makes a prefab carrying one HH_Item with the given ID and type.
		return EngineDriver.CreatePrefab(id, go =>
		{
			HH_Item item = go.AddComponent<HH_Item>();
			item.ID = id;
			item.itemType = type;
		});
	}

	static HH_Patient Patient(string name)
	{
		return new GameObject(name, typeof(HH_Patient)).GetComponent<HH_Patient>();
	}

	[Fact]
	public void APersonalItemServesOnlyItsOwnPatient()
	{
		Location();
		HH_Nurse nurse = HH_Nurse.Instance;
		GameObject sample = Item("analysis", HH_Item.ItemType.PersonalItem);
		HH_Patient ann = Patient("Ann"), bob = Patient("Bob");
		sample.GetComponent<HH_Item>().TargetPatient = ann;
		nurse.AddItem(sample);
		// The same object goes into the inventory twice, first for Ann and then for Bob; the
		// asserts require the first entry to keep Ann even though the object's TargetPatient was
		// changed afterwards.
		sample.GetComponent<HH_Item>().TargetPatient = bob;
		nurse.AddItem(sample);

		HH_Patient owner;
		Assert.True(nurse.RemoveItem("analysis", out owner, bob));
		Assert.Same(bob, owner);
		// Bob's single entry was already removed, so a second removal for him fails, while Ann's
		// entry is still there.
		Assert.False(nurse.RemoveItem("analysis", out owner, bob));
		Assert.True(nurse.RemoveItem("analysis", out owner, ann));
		Assert.Same(ann, owner);
	}

	[Fact]
	public void AConverterTurnsTheSourceItemIntoItsResultForTheSamePatient()
	{
		Location();
		HH_Converter lab = new GameObject("Lab", typeof(HH_Converter)).GetComponent<HH_Converter>();
		HH_Item result = Item("result", HH_Item.ItemType.PersonalItem).GetComponent<HH_Item>();
		lab.Conversions = new[] { new HH_ConverterResult { sourceID = "analysis", resultItem = result } };
		HH_Patient ann = Patient("Ann");
		GameObject sample = Item("analysis", HH_Item.ItemType.PersonalItem);
		sample.GetComponent<HH_Item>().TargetPatient = ann;
		HH_Nurse.Instance.AddItem(sample);

		// The nurse's "analysis" is swapped for "result", which keeps Ann as its patient; with
		// nothing left to convert, the next interaction returns false.
		Assert.True(lab.OnNurseInteraction());
		Assert.Equal(new[] { "result" }, HH_Nurse.Instance.GetItemsInInventory());
		Assert.Same(ann, HH_Nurse.Instance.GetItem("result").TargetPatient);
		Assert.False(lab.OnNurseInteraction());
	}

	[Fact]
	public void TheControllerPassesOverEmptySlotsInConversionsAndInTheObjectsABanSwaps()
	{
		Location();
		HH_Converter lab = new GameObject("Lab", typeof(HH_Converter)).GetComponent<HH_Converter>();
		lab.Conversions = new[] { new HH_ConverterResult { sourceID = "blood" },
			new HH_ConverterResult { sourceID = "analysis", resultItem = Item("result", HH_Item.ItemType.PersonalItem).GetComponent<HH_Item>() } };
		// The first conversion has no result item and must be passed over, leaving "analysis" as
		// the only prerequisite of "result".
		Assert.Equal(new[] { "analysis" }, HH_InteractionController.Instance.GetPrerequisiteItems(new List<string> { "result" }));

		GameObject banned = new GameObject("Banned"), replacement = new GameObject("Replacement");
		banned.SetActive(false);
		HH_Cabinet medomatic = GameObject.Find("Medomatic").GetComponent<HH_Cabinet>();
		// Null slots sit before the real objects, so the call below must skip them and still reach
		// the second entries.
		medomatic.ObjectsToDisableWhenIdIsBanned = new[] { null, banned };
		medomatic.ObjectsToEnableWhenIdIsBanned = new[] { null, replacement };
		// Enabling the id undoes the ban: the object hidden under the ban is shown again and its
		// replacement hidden.
		HH_InteractionController.Instance.EnableObject("medomatic");
		Assert.True(banned.activeSelf);
		Assert.False(replacement.activeSelf);
	}
}
