using System.Collections.Generic;
using UnityEngine;

namespace RenbeVik.InfinityScrollView
{
	/// <summary>
	/// List view with one cell per row. The cell template is the InfinityBaseItem child the view holds;
	/// Setup clones it once per row and reloads each clone with its row index.
	/// </summary>
	public class InfinityScrollView : MonoBehaviour
{
	InfinityBaseItem template;
	List<InfinityBaseItem> items = new List<InfinityBaseItem>();

	public List<InfinityBaseItem> Items
	{
		get { return items; }
	}

	InfinityBaseItem GetTemplate()
	{
		if (template == null) {
			foreach (Transform child in transform) {
				var item = child.GetComponent<InfinityBaseItem>();
				if (item != null && !items.Contains(item)) {
					template = item;
					// The template only serves as the prefab of the rows.
					template.gameObject.SetActive(false);
					break;
				}
			}
		}
		return template;
	}

	public void Setup(int count)
	{
		var prefab = GetTemplate();
		foreach (var item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		if (prefab == null) return;
		for (int i = 0; i < count; i++) {
			var item = Instantiate(prefab, transform);
			item.name = prefab.name + " " + i;
			item.gameObject.SetActive(true);
			items.Add(item);
			item.Reload(this, i);
		}
	}

	public void InternalReload()
	{
		for (int i = 0; i < items.Count; i++) {
			items[i].Reload(this, i);
		}
	}
}
}
