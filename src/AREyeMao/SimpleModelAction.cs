/*
 * Spawns a prefab model under a named image-target marker and removes it when that marker's
 * tracking is lost. Create loads and instantiates the prefab, finds the marker object and sets the
 * model's local position, rotation and scale there. It then records the marker name so TrackLost
 * can tell whether a lost marker belongs to this model.
 */
using UnityEngine;
using BralaNor;

namespace AREyeMao{
	public class SimpleModelAction : QCARAction {
		//prefab资源名
		private string PrefabName;
		//所属Marker名
		private string MarkerName;
		//局部位置
		private Vector3 Position;
		//局部角度
		private Vector3 Rotation;
		//局部缩放
		private Vector3 Scale;

		public static SimpleModelAction Create(string prefabName,Vuforia.TrackableBehaviour trackable,
			Vector3 p,Vector3 r,Vector3 s){
			return Create(prefabName, trackable.TrackableName, p, r, s);
		}

		public static SimpleModelAction Create(string prefabName,string markerName,
			Vector3 p,Vector3 r,Vector3 s){
			// The prefab is looked up by name under Resources/Prefab/ModelPrefab, and the clone is
			// expected to carry a SimpleModelAction component.
			GameObject prefab = Resources.Load("Prefab/ModelPrefab/"+prefabName,typeof(GameObject)) as GameObject;
			GameObject actionObj = GameObject.Instantiate (prefab) as GameObject;
			actionObj.name = prefabName;
			SimpleModelAction action = actionObj.GetComponent<SimpleModelAction>();

			// The marker object is found by a fixed prefix plus the marker name; if none exists,
			// the model stays at the root with its prefab transform, but the values are still
			// stored below.
			GameObject markerObj = GameObject.Find ("DynamicImageTarget	"+markerName);
			if (null != markerObj) {
				// Passing false keeps the prefab's local values rather than its world pose; the
				// next three lines then overwrite them with the given ones.
				actionObj.transform.SetParent (markerObj.transform, false);
				actionObj.transform.localPosition = p;
				actionObj.transform.localEulerAngles = r;
				actionObj.transform.localScale = s;
			}

			action.PrefabName = prefabName;
			action.MarkerName = markerName;
			action.Position = p;
			action.Rotation = r;
			action.Scale = s;

			prefab = null;
			actionObj=null;
			markerObj=null;
			return action;

		}

		// Use this for initialization
		void Start () {
		
		}


		/// <summary>
		/// Returns true only when the lost marker name matches this model's marker, after
		/// destroying the model.
		/// </summary>
		public override bool TrackLost(string markerName){
			if (markerName != MarkerName) {
				return false;
			}

			this.TrackLost ();
			return true;
		}

		public override void TrackLost(){
			GameObject.DestroyImmediate (this.gameObject);
			GameObject.DestroyImmediate (this);
			LogUtil.Log ("SimpleModelAction TrackLost..................................");
		}

		void OnDestroy(){
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);  
		}

	}
}
