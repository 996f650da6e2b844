/*
 * Shows the gun's current and next colors by activating only the child objects named "current<N>"
 * or "next<N>", compared in lower case. Switch promotes the next color and draws a new one from
 * ZumaController's palette; Start registers the instance and fills both slots.
 */
using UnityEngine;

public class ZumaGunSwitcher : MonoBehaviour 
{
	public static ZumaGunSwitcher instance;
	[SerializeField] GameObject[] nextColors;
	[SerializeField] GameObject[] currentColors;

    int _currentColor, _nextColor;

    void OnDestroy()
    {
        instance = null;
    }

    public int currentType
    {
        get
        {
            return _currentColor;
        }
        set
        {
            _currentColor = value;
            foreach (GameObject color in currentColors)
            {
                color.SetActive(color.name.ToLower() == "current" + _currentColor.ToString());
            }
        }
    }

    public int nextColor
    {
        get
        {
            return _nextColor;
        }
        set
        {
            _nextColor = value;
            foreach (GameObject color in nextColors)
            {
                color.SetActive(color.name.ToLower() == "next" + _nextColor.ToString());
            }
        }
    }
	
    void Start()
    {
        instance = this;
        Switch();
    }

	public void Switch()
	{
		currentType = nextColor;
		nextColor = ZumaController.instance.randomColor;
	}
}
