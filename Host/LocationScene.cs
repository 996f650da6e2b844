/*
 * Builds the Australia floor and its cutscene as objects under a root tagged "Location". Build
 * first lays out a route graph from named vertices and edges and keeps them in a local
 * name-to-vertex map. The patient controller, doctors, seats, bed, machines and nurse then take
 * their vertices from that map, so the graph must be built first. Interactive gives each floor
 * object a collider, places it at its vertex pushed 20 in z, and fills its arrays with empty ones.
 * Items and the patient are built as prefabs through EngineDriver.CreatePrefab, whose callbacks
 * add and fill the components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The location "Australia", loaded additively into the game scene, and its cutscene. Positions are in the
/// game's units (its walkers go 35 a second): the waiting line on the left, seats, a bed with its doctors,
/// the medomatic, a warehouse of pills, the nurse, the hazard and infection machines. Everything lives
/// under the "Location"-tagged root, which the game destroys when the level is left.
/// </summary>
public static class LocationScene
{
	/// <summary>
	/// These are suffixes for the patient's looping clips. Six base clips times four emotions gives
	/// 24 clips, such as "walk_sad".
	/// </summary>
	static readonly string[] Emotions = { "fine", "sad", "angry", "shake" };

	public static void Build()
	{
		GameObject root = Scenes.Object("Australia", null, typeof(HH_HumanDirections));
		// The tag marks the root that is destroyed when the level is left.
		root.tag = "Location";
		Transform location = root.transform;
		// Clicks and drags on the floor: every layer but "Ignore Raycast", where a patient lying in bed is.
		Scenes.Set(Scenes.Object("InteractionController", location, typeof(HH_InteractionController)).GetComponent<HH_InteractionController>(), "_layerMask", (LayerMask)~(1 << 2));

		// The route graph: the line from the entrance to its head, a hall joining seats, bed,
		// medomatic, warehouse and the doctors' and nurse's places.
		Transform graph = Scenes.Object("Graph", location, typeof(HH_PathingGraph)).transform;
		// The map is keyed by vertex name. A name in the edge list or a later lookup that is
		// missing throws KeyNotFoundException during the build.
		Dictionary<string, HH_PathingVertex> v = new Dictionary<string, HH_PathingVertex>();
		// Each tuple holds a name, x and y. Every vertex is placed at z 0.
		foreach (var p in new (string, float, float)[] {
			("Exit", -420, -200), ("Entrance", -400, -150), ("Line3", -350, -150), ("Line2", -300, -150),
			("Line1", -250, -150), ("LineHead", -200, -150), ("Hall", -150, -60), ("Seat1Vertex", -250, 0),
			("Seat2Vertex", -190, 0), ("Center", -50, -60), ("BedVertex", 60, 40), ("BedDoctorVertex", 10, 60),
			("BedCuredVertex", 60, -20), ("CabinetVertex", 60, -140), ("CabinetCuredVertex", 10, -140),
			("NurseVertex", 130, -60), ("WarehouseVertex", 190, -20), ("GarbageVertex", 190, -100), ("TherapistVertex", 20, 130),
			("SurgeonVertex", 60, 130), ("ProfessorVertex", 100, 130) })
		{
			v[p.Item1] = Scenes.Object(p.Item1, graph, typeof(HH_PathingVertex)).GetComponent<HH_PathingVertex>();
			v[p.Item1].transform.position = new Vector3(p.Item2, p.Item3, 0);
		}
		// There are 23 edges over the 21 vertices, and together they reach every vertex. Entrance
		// links both to the line and straight to Hall, and the bed's cured vertex is reachable
		// from both Center and NurseVertex.
		foreach (string[] e in new[] {
			new[] { "Exit", "Entrance" }, new[] { "Entrance", "Line3" }, new[] { "Line3", "Line2" }, new[] { "Line2", "Line1" },
			new[] { "Line1", "LineHead" }, new[] { "LineHead", "Hall" }, new[] { "Entrance", "Hall" }, new[] { "Hall", "Seat1Vertex" },
			new[] { "Hall", "Seat2Vertex" }, new[] { "Hall", "Center" }, new[] { "Center", "BedCuredVertex" },
			new[] { "BedCuredVertex", "BedVertex" }, new[] { "Center", "BedDoctorVertex" }, new[] { "BedDoctorVertex", "BedVertex" },
			new[] { "BedDoctorVertex", "TherapistVertex" }, new[] { "TherapistVertex", "SurgeonVertex" },
			new[] { "SurgeonVertex", "ProfessorVertex" }, new[] { "Center", "CabinetCuredVertex" },
			new[] { "CabinetCuredVertex", "CabinetVertex" }, new[] { "Center", "NurseVertex" },
			new[] { "NurseVertex", "WarehouseVertex" }, new[] { "NurseVertex", "BedCuredVertex" },
			new[] { "NurseVertex", "GarbageVertex" } })
		{
			// Each edge object is named "A-B" after its two ends.
			HH_PathingEdge edge = Scenes.Object(e[0] + "-" + e[1], graph, typeof(HH_PathingEdge)).GetComponent<HH_PathingEdge>();
			edge.Vertex1 = v[e[0]];
			edge.Vertex2 = v[e[1]];
		}

		// Pills cost 10 and count as medicine. The warehouse below hands out this prefab.
		GameObject pills = Item("pills", HH_Item.ItemType.UniversalItem, 10);
		pills.GetComponent<HH_Item>().isMedicament = true;

		HH_PatientController patients = Scenes.Object("Patients", location, typeof(HH_PatientController)).GetComponent<HH_PatientController>();
		// There is a single patient prefab, so every patient is built from it.
		patients.patientPrefabs = new[] { PatientPrefab() };
		patients.entranceVertex = v["Entrance"];
		// LineHead is the end of the line, and Exit is where patients go when they die.
		patients.endOfTheLineVertex = v["LineHead"];
		patients.dieVertex = v["Exit"];
		// The vertical health bar is an 8×60 sliced sprite. The two effect prefabs below are empty
		// objects.
		patients.verticalHealthPrefab = EngineDriver.CreatePrefab("VerticalHealth", go =>
			Scenes.Object("Bar", go.transform, typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(8, 60));
		patients.bedCleaningFXPrefab = EngineDriver.CreatePrefab("BedCleaningFX", go => { });
		patients.infectionEffectPrefab = EngineDriver.CreatePrefab("InfectionEffect", go => { });

		HH_DiseaseController diseases = Scenes.Object("Diseases", location, typeof(HH_DiseaseController)).GetComponent<HH_DiseaseController>();
		diseases.UnknownDiseaseSpriteName = "disease_unknown";
		// Both disease ids carry the au_ prefix. Only the fracture is infectious, and it deals 1.5
		// damage against the cold's 1.
		diseases.Diseases = new[] {
			new HH_Disease { ID = "au_cold", spriteName = "disease_therapist_cold", Damage = 1f },
			new HH_Disease { ID = "au_fracture", spriteName = "disease_surgeon_fracture", Damage = 1.5f, IsInfectious = true }
		};

		HH_DoctorController doctors = Scenes.Object("Doctors", location, typeof(HH_DoctorController)).GetComponent<HH_DoctorController>();
		// The three doctors stand at y 130, 40 apart, and only Professor has the professor flag.
		doctors.doctors = new[] {
			Doctor("Therapist", doctors.transform, "therapist", false, v["TherapistVertex"]),
			Doctor("Surgeon", doctors.transform, "surgeon", false, v["SurgeonVertex"]),
			Doctor("Professor", doctors.transform, "professor", true, v["ProfessorVertex"])
		};
		// Trash is an item with a price of 0.
		doctors.trashExample = Item("trash", HH_Item.ItemType.Trash, 0);

		Seat("Seat1", location, v["Seat1Vertex"]);
		Seat("Seat2", location, v["Seat2Vertex"]);

		// The bed sits at its vertex (60, 40) plus z 20, giving (60, 40, 20), with a 120×80×20
		// collider.
		HH_Bed bed = Interactive<HH_Bed>("Bed", location, v["BedVertex"], new Vector3(120, 80, 20));
		bed.CuredVertex = v["BedCuredVertex"];
		bed.DoctorVertex = v["BedDoctorVertex"];
		bed.patientPosition = PatientPosition.Lay;
		bed.patientDirection = HH_Human.Direction.BottomRight;
		// Only the clean-bed visual starts shown. The dirty, patient, trash and order cloud
		// visuals start hidden.
		bed.bedClean = Scenes.Object("BedClean", bed.transform);
		bed.bedDirty = Inactive("BedDirty", bed.transform);
		bed.bedPatient = Inactive("BedPatient", bed.transform);
		bed.bedTrash = Inactive("BedTrash", bed.transform);
		bed.orderCloud = Inactive("OrderCloud", bed.transform);
		// The order cloud sits 90 above the bed and 30 toward the camera in z.
		bed.orderCloud.transform.localPosition = new Vector3(0, 90, -30);
		// The doctor and professor buttons share a hidden parent, so they show and hide together.
		// They sit 30 to either side of it.
		GameObject buttons = Inactive("btnParent", bed.transform);
		buttons.transform.localPosition = new Vector3(0, 80, -30);
		bed.DoctorButton = Button("DoctorButton", buttons.transform, new Vector3(-30, 0, 0), new Vector3(40, 40, 10));
		bed.ProfessorButton = Button("ProfessorButton", buttons.transform, new Vector3(30, 0, 0), new Vector3(40, 40, 10));
		Scenes.Object("ScreenHealthBar", bed.transform).transform.localPosition = new Vector3(70, 0, -30);
		// Every public field of type SerializedUnityAction on the bed gets a fresh instance, so
		// none is left null, including any not named here.
		foreach (System.Reflection.FieldInfo f in typeof(HH_Bed).GetFields())
			if (f.FieldType == typeof(SerializedUnityAction))
				f.SetValue(bed, new SerializedUnityAction());

		HH_Cabinet medomatic = Interactive<HH_Cabinet>("Medomatic", location, v["CabinetVertex"], new Vector3(80, 80, 20));
		// The id is set by field name, as for the hazard and infection machines below.
		Scenes.Set(medomatic, "id", "medomatic");
		medomatic.cabinetType = CabinetType.Medomatic;
		// The operation time is 4. The medomatic's vertex is CabinetVertex, and cured patients go
		// to CabinetCuredVertex.
		medomatic.OperationTime = 4f;
		medomatic.CuredVertex = v["CabinetCuredVertex"];
		medomatic.patientPosition = PatientPosition.Couch;
		medomatic.OnPatientArrived = new SerializedUnityAction();
		medomatic.OnWorkFinished = new SerializedUnityAction();

		HH_Warehouse warehouse = Interactive<HH_Warehouse>("Warehouse", location, v["WarehouseVertex"], new Vector3(60, 60, 20));
		// The warehouse is lifted 60 above its vertex: (190, −20) becomes (190, 40, 20).
		warehouse.transform.position += new Vector3(0, 60, 0);
		warehouse.Item = pills;

		// The garbage is moved 60 below its vertex: (190, −100) becomes (190, −160, 20).
		Interactive<HH_Garbage>("Garbage", location, v["GarbageVertex"], new Vector3(60, 60, 20)).transform.position += new Vector3(0, -60, 0);

		// With a null vertex, Interactive skips placement and leaves AssociatedVertex null, so the
		// position is set explicitly on the next line.
		HH_HazardMachine hazard = Interactive<HH_HazardMachine>("HazardMachine", location, null, new Vector3(60, 60, 20));
		hazard.transform.position = new Vector3(-100, 150, 20);
		Scenes.Set(hazard, "id", "hazard");
		hazard.Damage = 1.5f;
		hazard.hazardEffect = Inactive("HazardEffect", hazard.transform);

		HH_InfectionMachine infection = Interactive<HH_InfectionMachine>("InfectionMachine", location, null, new Vector3(60, 60, 20));
		// Both machines sit at y 150, at the same z of 20 as the floor objects.
		infection.transform.position = new Vector3(-20, 150, 20);
		Scenes.Set(infection, "id", "infection");
		infection.Damage = 1f;

		Nurse(location, v["NurseVertex"]);

		HH_Tutorial tutorial = Scenes.Object("Tutorial_au_1", location, typeof(HH_Tutorial)).GetComponent<HH_Tutorial>();
		tutorial.ID = "au_1";
		// The tutorial info starts hidden, at z −100 near the camera. Its outline finder is
		// pointed at the object named "Bed".
		GameObject info = Inactive("TutorialInfo_au_1", tutorial.transform, typeof(HH_TutorialItemInfoClick), typeof(tutorial_find_outline));
		info.transform.position = new Vector3(0, 250, -100);
		info.GetComponent<HH_TutorialItemInfoClick>().outlines = new[] { Scenes.Object("Outline", info.transform) };
		info.GetComponent<tutorial_find_outline>().direction = "Bed";

		// The upgrade buttons live under one hidden holder.
		GameObject upgrades = Inactive("Upgrades", location);
		// The bed upgrade has id 0 and the nurse upgrade has id 1. Each reads its own config path
		// and sits on its own side at x ±200.
		Upgrade("BedUpgrade", upgrades.transform, 0, "Australia/Beds.xml", new Vector3(-200, 250, -300)).tag = "BedUpgrade";
		// The extra component on the nurse upgrade gets levelNumber 2.
		Scenes.Set(Upgrade("NurseUpgrade", upgrades.transform, 1, "Australia/Nurse.xml", new Vector3(200, 250, -300)).AddComponent<HH_UIUpgradeLevelDisableCrutch>(), "levelNumber", 2);
	}

	/// <summary>The location's cutscene: it plays its length (or until a click) and ends.</summary>
	public static void BuildCutscene()
	{
		GameObject root = Scenes.Object("Cutscene_Australia", null, typeof(HH_UICutScene));
		root.tag = "Cutscene";
		// The cutscene's duration is 3, and its root is tagged "Cutscene".
		root.GetComponent<HH_UICutScene>().duration = 3f;
	}

	static GameObject Inactive(string name, Transform parent, params Type[] components)
	{
		// Unlike GameScene's helpers, these objects take no grid square. Callers place them by
		// position.
		GameObject go = Scenes.Object(name, parent, components);
		go.SetActive(false);
		return go;
	}

	static T Interactive<T>(string name, Transform parent, HH_PathingVertex vertex, Vector3 size) where T : HH_InteractiveObject
	{
		// The collider comes before T, and its size is set from the caller.
		GameObject go = Scenes.Object(name, parent, typeof(BoxCollider), typeof(T));
		go.GetComponent<BoxCollider>().size = size;
		if (vertex != null)
			go.transform.position = vertex.position + new Vector3(0, 0, 20);
		T io = go.GetComponent<T>();
		io.AssociatedVertex = vertex;
		// Empty arrays leave no upgrade levels and no id-ban objects, and none of them null.
		io.UpgradeLevels = new GameObject[0];
		io.ObjectsToDisableWhenIdIsBanned = new GameObject[0];
		io.ObjectsToEnableWhenIdIsBanned = new GameObject[0];
		return io;
	}

	static void Seat(string name, Transform parent, HH_PathingVertex vertex)
	{
		// Seats have a 50×50 collider, and patients sit there facing bottom-right.
		HH_Seat seat = Interactive<HH_Seat>(name, parent, vertex, new Vector3(50, 50, 20));
		seat.patientPosition = PatientPosition.Sit;
		seat.patientDirection = HH_Human.Direction.BottomRight;
		seat.OnPatient = new SerializedUnityAction();
	}

	/// <summary>
	/// This Button is placed by local position and given a caller-sized collider, unlike the
	/// grid-based Button in GameScene.
	/// </summary>
	static tk2dButton Button(string name, Transform parent, Vector3 localPosition, Vector3 size)
	{
		GameObject go = Scenes.Object(name, parent, typeof(BoxCollider), typeof(tk2dButton));
		go.transform.localPosition = localPosition;
		go.GetComponent<BoxCollider>().size = size;
		return go.GetComponent<tk2dButton>();
	}

	static GameObject Item(string id, HH_Item.ItemType type, int price)
	{
		return EngineDriver.CreatePrefab(id, go =>
		{
			HH_Item item = go.AddComponent<HH_Item>();
			// The id serves as both the prefab's name and the item's ID.
			item.ID = id;
			item.itemType = type;
			item.Price = price;
		});
	}

	static Animation Model(Transform parent)
	{
		// The model carries an Animation and a SkinnedMeshRenderer under the given parent.
		return Scenes.Object("Model", parent, typeof(Animation), typeof(SkinnedMeshRenderer)).GetComponent<Animation>();
	}

	static GameObject PatientPrefab()
	{
		return EngineDriver.CreatePrefab("Patient", go =>
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			// The collider is centered 50 up and is 100 tall, so it spans from the feet (y 0) to y
			// 100.
			box.center = new Vector3(0, 50, 0);
			box.size = new Vector3(40, 100, 20);
			HH_Patient patient = go.AddComponent<HH_Patient>();
			go.AddComponent<HH_InteractivePatient>();
			Animation animation = Model(Scenes.Object("RotationAnchor", go.transform).transform);
			foreach (string clip in new[] { "walk", "idle", "sitting", "laying", "couch", "drag" })
				foreach (string emotion in Emotions)
					animation.AddClip(EngineDriver.Clip(1f, WrapMode.Loop), clip + "_" + emotion);
			// The recovery and growl clips play once over 1.5, after the 24 looping clips.
			animation.AddClip(EngineDriver.Clip(1.5f, WrapMode.Once), HH_Constants.AnimationRecovery);
			animation.AddClip(EngineDriver.Clip(1.5f, WrapMode.Once), HH_Constants.AnimationGrr);
			Transform icon = Scenes.Object("DiseaseSprite", go.transform, typeof(tk2dSprite)).transform;
			// The disease icon sits 120 above the feet. The health bar and its mask hang under an
			// anchor beneath the icon, so they move with it.
			icon.localPosition = new Vector3(0, 120, 0);
			Transform anchor = Scenes.Object("HealthBarAnchor", icon).transform;
			patient.HealthBar = Scenes.Object("HealthBar", anchor, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			patient.HealthBarMask = Scenes.Object("HealthBarMask", anchor, typeof(Renderer)).GetComponent<Renderer>();
		});
	}

	static HH_Doctor Doctor(string name, Transform parent, string specialty, bool professor, HH_PathingVertex home)
	{
		HH_Doctor doctor = Scenes.Object(name, parent, typeof(HH_Doctor)).GetComponent<HH_Doctor>();
		doctor.specialty = specialty;
		doctor.professor = professor;
		// The starting vertex is the doctor's home on the graph.
		doctor.StartingVertex = home;
		return doctor;
	}

	static void Nurse(Transform parent, HH_PathingVertex home)
	{
		HH_Nurse nurse = Scenes.Object("Nurse", parent, typeof(HH_Nurse)).GetComponent<HH_Nurse>();
		nurse.StartingVertex = home;
		Transform rotation = Scenes.Object("RotationAnchor", nurse.transform).transform;
		Animation animation = Model(rotation);
		// The three looping clips last 1, the four one-shot clips 0.5, and the win and lose clips
		// 2.
		foreach (string clip in new[] { "idle", "walk", "longwork" })
			animation.AddClip(EngineDriver.Clip(1f, WrapMode.Loop), clip);
		foreach (string clip in new[] { "work", "grab", "confuse", "remote" })
			animation.AddClip(EngineDriver.Clip(0.5f, WrapMode.Once), clip);
		animation.AddClip(EngineDriver.Clip(2f, WrapMode.Once), HH_Constants.AnimationLevelWin);
		animation.AddClip(EngineDriver.Clip(2f, WrapMode.Once), HH_Constants.AnimationLevelLose);
		Transform tray = Scenes.Object("Tray", rotation).transform;
		nurse.TrayGameObject = tray.gameObject;
		// An inventory size of 3 matches the three anchors and z offsets. The offsets stay at
		// their default of 0.
		nurse.inventorySize = 3;
		nurse.ItemAnchors = new Transform[3];
		nurse.offsetItemZ = new float[3];
		for (int i = 0; i < 3; i++)
		{
			// The tray children are numbered from 1, while the array index i is 0-based.
			Scenes.Object("tray_" + (i + 1), tray);
			nurse.ItemAnchors[i] = Scenes.Object("ItemAnchor" + (i + 1), tray).transform;
		}
		// TrayMesh sits under TrayAnchor, which is itself under the rotation anchor.
		Scenes.Object("TrayMesh", Scenes.Object("TrayAnchor", rotation, typeof(Helper_nurse_anchor)).transform);
	}

	static GameObject Upgrade(string name, Transform parent, int id, string config, Vector3 position)
	{
		GameObject go = Scenes.Object(name, parent, typeof(BoxCollider), typeof(tk2dButton), typeof(HH_UIUpgrade));
		go.transform.position = position;
		// The button's collider is 100×60×10.
		go.GetComponent<BoxCollider>().size = new Vector3(100, 60, 10);
		HH_UIUpgrade upgrade = go.GetComponent<HH_UIUpgrade>();
		upgrade.ID = id;
		upgrade.ConfigFilePath = config;
		// Three empty upgrade levels are created here.
		upgrade.UpgradeLevels = new[] { new HH_UpgradeLevel(), new HH_UpgradeLevel(), new HH_UpgradeLevel() };
		upgrade.priceLabels = new[] { Scenes.Object("Price", go.transform, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>() };
		upgrade.UpgradePopUp = Inactive("UpgradePopUp", go.transform);
		// Buy sits at x −40 and Close at x 40, both at y −80 inside the hidden popup.
		upgrade.BuyButton = Button("Buy", upgrade.UpgradePopUp.transform, new Vector3(-40, -80, 0), new Vector3(60, 40, 10));
		upgrade.CLoseButton = Button("Close", upgrade.UpgradePopUp.transform, new Vector3(40, -80, 0), new Vector3(60, 40, 10));
		Scenes.Object("Label_M", go.transform, typeof(tk2dSlicedSprite));
		Scenes.Object("Label_PopUp_M", go.transform, typeof(tk2dSlicedSprite));
		// These named parts are empty children of the upgrade object.
		foreach (string part in new[] { "PopUp_Background", "Coins", "Coins_L", "txt_upgrade1", "txt_head_L" })
			Scenes.Object(part, go.transform);
		return go;
	}
}
