using UnityEngine;
using System.Runtime.InteropServices;

public class ImgRecog : MonoBehaviour {
	
	/// <summary>
	/// Calls the native add from the Test1 plugin while the component is being constructed, so the
	/// library must load before this object is created.
	/// </summary>
	int i=add (5, 7);
	[DllImport("Test1")]  
	private static extern int add(int x,int y);  
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI(){
		GUI.Button(new Rect(1, 1, 200, 100), "data is "+i);
	}
}
