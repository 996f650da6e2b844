/*
 * Forwards a delete-confirm press to HH_ProfileController, deleting the slot it recorded when the
 * slot's delete button was pressed.
 */
using UnityEngine;

public class HH_ProfileDeleteButton : MonoBehaviour
{
    private tk2dButton button;

    private void Start()
    {
        button = GetComponent<tk2dButton>();

        button.ButtonPressedEvent += onButton;
    }

    private void Destroy()
    {
        if (button)
            button.ButtonPressedEvent -= onButton;
    }

    private void onButton(tk2dButton source)
    {
        // DeleteProfile itself ignores a slot that is already empty.
        HH_ProfileController.Instance.DeleteProfile(HH_ProfileController.Instance.deletedProfile);
    }
}
