// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null)
					return;
				if (value && mb.awoken && !mb.live && gameObject.activeInHierarchy)
				{
					mb.live = true;
					EngineDriver.Send(mb, "OnEnable");
				}
				else if (!value && mb.live)
				{
					mb.live = false;
					EngineDriver.Send(mb, "OnDisable");
				}
			}
		}
	}
}
