/*
 * Sets a fixed sorting order on a Canvas, adding one if needed, or on every child Renderer.
 */
using UnityEngine;

public class SortDepth : MonoBehaviour {
	public int order;
	public bool isUI=true;
	void Start () {
		if(isUI){
			var canvas = GetComponent<Canvas> ();
			if(canvas==null)
				canvas = gameObject.AddComponent<Canvas> ();
			canvas.overrideSorting = true;
			canvas.sortingOrder = order;
		}else {
			var render = GetComponentsInChildren<Renderer> ();
			for(int i=0;i<render.Length;++i){
				render[i].sortingOrder=order;
			}
		}
	}
}
