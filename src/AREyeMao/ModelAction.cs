/*
 * Spawns a model prefab on a marker's image target, plays one named animation clip on it, and
 * removes it when that marker is lost. Create loads and instantiates the prefab, attaches it with
 * the given local transform if the target object exists, and fills the fields; Unity then calls
 * Start to play the clip, and OnDestroy stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace AREyeMao 
{
	public class ModelAction : QCARAction {
		private string PrefabName;
		private string MarkerName;
		private string AnimClipName;
		private Vector3 Position;
		private Vector3 Rotation;
		private Vector3 Scale;
		public Animation Anim;
		
		public static ModelAction Create(string prefabName,TrackableBehaviour trackable,
		                                 string animClipName,
		                                 Vector3 p,Vector3 r,Vector3 s)
		{
			// Uses the trackable's name as the marker name.
			return Create (prefabName,trackable.TrackableName,animClipName,p,r,s);
		}
		
		public static ModelAction Create(string prefabName,string markerName,
		                                 string animClipName,
		                                 Vector3 p,Vector3 r,Vector3 s)
		{
			GameObject tObj = Resources.Load ("Prefab/ModelPrefab/"+prefabName,typeof(GameObject)) as GameObject;
			GameObject modelObj = (GameObject)Instantiate (tObj);
			modelObj.name = prefabName;
			// The prefab must carry a ModelAction component, or the field assignments below fail
			// on null.
			ModelAction modelAction = modelObj.GetComponent<ModelAction> ();
			
			// If no object is named "DynamicImageTarget", a tab, then the marker name, the model
			// stays unparented and p, r, s are only stored, not applied.
			GameObject parentTarget = GameObject.Find ("DynamicImageTarget\t"+markerName);
			
			if(null != parentTarget){
				modelObj.transform.SetParent (parentTarget.transform, false);
				modelObj.transform.localPosition = p;
				modelObj.transform.localEulerAngles = r;
				modelObj.transform.localScale = s;
			}
			
			modelAction.PrefabName = prefabName;
			modelAction.MarkerName = markerName;
			modelAction.AnimClipName = animClipName;
			modelAction.Position = p;
			modelAction.Rotation = r;
			modelAction.Scale = s;
			modelAction.Anim = modelObj.GetComponent<Animation>();
			
			tObj = null;
			modelObj = null;
			parentTarget = null;
			
			return modelAction;
		}
		
		void Start () {
			Anim.Play (AnimClipName);
		}
		
		/// 通知识别图丢失
		public override bool TrackLost (string markerName) {
			// Returning false tells the caller this action ignored a loss meant for another
			// marker.
			if(markerName != MarkerName)
				return false;
			
			TrackLost ();
			return true;
		}
		
		/// 识别图丢失
		public override void TrackLost () {
			DestroyImmediate (this.gameObject);
			DestroyImmediate (this);
			BralaNor.LogUtil.Log ("ModelAction TrackLost..................................");
		}
		
		void OnDestroy () {
			Anim.Stop (AnimClipName);
			Anim = null;
			BralaNor.LogUtil.Log ("OnDestroy : "+GetType ().Name);
		}
	}
}
