/*
 * Controls the book page's two overlays. Start caches the left book-selection panel's Animator, so
 * SelBook and BackToBookPanelLeft work only after Start has run. The search panel is shown and
 * hidden by toggling its active state. The book list slides in and out through the LeftPanelOn
 * animator bool, and the back-to-book panel is activated and deactivated along with it.
 */
using UnityEngine;
using UnityEngine.UI;
using RenbeVik.InfinityScrollView;

public class PanelBookControl : MonoBehaviour {

	private Animator SearchWordAni;
	private Animator LeftSelBookAni;

	public GameObject searchWordPanel;
	public GameObject leftSelBookPanel;

	public GameObject backToBookPanel;


	public InfinityScrollView CoverView;
	public InfinityScrollView ZiTieView;

	private WWW www;
	private WWWForm form;

	private string wordUrl;
	private string zitieUrl;

	// Use this for initialization
	void Start () { 
		UnityEngine.Debug.Log("PanelBookControl-----------------------------");
		SearchWordAni = searchWordPanel.GetComponent<Animator> ();
		LeftSelBookAni = leftSelBookPanel.GetComponent<Animator> ();
	}

	public void SelBook(){
		UnityEngine.Debug.Log ("这是字帖页面的选择字帖按钮。");
		backToBookPanel.SetActive (true);
		LeftSelBookAni.SetBool ("LeftPanelOn", true);
	}

	public void SearchWord(){
		searchWordPanel.SetActive (true);
		UnityEngine.Debug.Log ("这是字帖页面的检索文字按钮。");
	}
		
	/// <summary>
	/// Reverses SelBook: the slide-out is triggered before the back-to-book panel is hidden.
	/// </summary>
	public void BackToBookPanelLeft(){
		LeftSelBookAni.SetBool ("LeftPanelOn", false);
		backToBookPanel.SetActive (false);
	}

	public void BackToBookPanelSel(){
		searchWordPanel.SetActive (false);
	}

	/// <summary>
	/// Each time the page is re-enabled the back-to-book panel is hidden, but LeftPanelOn is left
	/// as it was.
	/// </summary>
	void OnEnable(){
		if (backToBookPanel.activeSelf) {
			backToBookPanel.SetActive (false);
		}

	}

	// Update is called once per frame
	void Update () {

	}
}
