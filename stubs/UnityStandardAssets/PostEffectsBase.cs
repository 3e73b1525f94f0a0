// Stand-in for Unity Standard Assets' PostEffectsBase: the support checks of an image effect (nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
	public class PostEffectsBase : MonoBehaviour {
		protected bool isSupported = true;

		public virtual bool CheckResources() { return isSupported; }

		protected bool CheckSupport(bool needDepth) {
			isSupported = SystemInfo.supportsImageEffects;
			return isSupported;
		}

		protected void ReportAutoDisable() {
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
