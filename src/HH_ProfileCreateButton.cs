/*
 * Confirms profile creation: on enable it pre-fills the name field with the controller's suggested
 * name, and on press it cleans and validates the name, then builds a new profile in the slot the
 * controller recorded, carrying over the current audio, fullscreen and cursor settings.
 */
using UnityEngine;

public class HH_ProfileCreateButton : MonoBehaviour
{
    [SerializeField] private HH_UIToggleRadioButton easyModeToggle;
    [SerializeField] private tk2dUITextInput nameInput;

    private tk2dButton button;

    private void Start()
    {
        button = GetComponent<tk2dButton>();

        button.ButtonPressedEvent += onButton;
    }

    private void OnEnable()
    {
        // Refilled on every enable, so reopening the create screen discards any previously typed
        // text.
        nameInput.Text = HH_ProfileController.Instance.GetNewName();
    }

    private void Destroy()
    {
        if (button)
            button.ButtonPressedEvent -= onButton;
    }

    /// <summary>
    /// Trims the ends and then collapses runs of spaces one character at a time. For example, "Ann
    /// Lee" becomes "Ann  Lee" and then "Ann Lee". Only the space character is collapsed; tabs are
    /// left alone.
    /// </summary>
    private string ClearNameFromWhitespaces(string inputName)
    {
        string result = inputName.Trim();
        while (result.Contains("  "))
        {
            int index = result.IndexOf("  ");
            result = result.Remove(index, 1);
        }
        return result;
    }

    /// <summary>
    /// The cleaned text is written back to the field first, so the user sees what is validated. An
    /// empty name does nothing, and a duplicate shows an info popup and stops.
    /// </summary>
    private void onButton(tk2dButton source)
    {
        nameInput.Text = ClearNameFromWhitespaces(nameInput.Text);
        string profileName = nameInput.Text;
        if (profileName == string.Empty)
            return;

        if (!HH_ProfileController.Instance.CheckName(nameInput.Text))
        {
            HH_UIPopUpBase popup = HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp);
            if (popup)
                popup.SetParameters(HH_LocalizationController.Get(HH_Constants.ProfileNameExistText));
            return;
        }

        HH_Profile profile = ScriptableObject.CreateInstance<HH_Profile>();
        int index = HH_ProfileController.Instance.createdProfile;
        profile.name = profileName;
        Debug.Log("Profile name is set to '" + profile.name + "'");
        profile.exists = true;
        profile.easyMode = easyModeToggle.IsOn;
        profile.index = index;
        
        profile.MusicVolume = HH_AudioController.Instance.MusicVolume;
        profile.SoundsVolume = HH_AudioController.Instance.SoundsVolume;
        profile.IsFullscreen = HH_UISwitchFullscreen.CurrentIsFullscreen;
        profile.isSystemCursor = HH_UISwitchCursor.IsMouseSystem;

        // SetProfile must come first, because SetCurrentProfile ignores slots that are not yet
        // present. Save then queues writing the new data to disk.
        HH_ProfileController.Instance.SetProfile(profile, index);
        HH_ProfileController.Instance.SetCurrentProfile(index);
        HH_ProfileController.Instance.Save();

        HH_UIController.Instance.CurrentState = HH_UIScreenState.MainMenu;
    }
}
