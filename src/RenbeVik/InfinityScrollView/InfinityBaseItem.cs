/*
 * Base class for scroll-view rows: Reload records the owning view and the row index, and
 * int.MinValue marks a row that has no index yet, so SelfReload does nothing.
 */
using UnityEngine;

namespace RenbeVik.InfinityScrollView
{
	public class InfinityBaseItem : MonoBehaviour
{
	InfinityScrollView infinityScrollView;
	int index = int.MinValue;
    public int Index
    {
        get { return index; }
        private set { index = value; }
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public InfinityScrollView GetInfinityScrollView()
	{
		return infinityScrollView;
	}

	public virtual void Reload(InfinityScrollView infinity, int _index)
	{
		infinityScrollView = infinity;
		Index = _index;
	}

	public virtual void SelfReload()
	{
		if (Index == int.MinValue)return;
	}
}
}
