/// <summary>
/// An extra hit area on a child object: taps, drops and highlighting go to the interactive object
/// on the parent.
/// </summary>
public class HH_RedirectClickToParent : HH_InteractiveObject {

    private HH_InteractiveObject Parent {
        get {
            return transform.parent.GetComponent<HH_InteractiveObject>();
        }
    }

    public override void OnDown() {
        Parent.OnChildDown(gameObject);
        Parent.OnDown();
    }

    public override bool OnInteraction(HH_InteractiveObject dropped) {
        return Parent.OnInteraction(dropped);
    }

    public override void OnSelectionActive() {
        Parent.OnSelectionActive();
    }

    public override void OnSelectionLost() {
        Parent.OnSelectionLost();
    }
}
