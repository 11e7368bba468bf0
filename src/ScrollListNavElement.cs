using UnityEngine;

/// <summary>
/// Keyboard and pad navigation for the UIScrollList on the same object: while it has the focus, left and
/// right move the list's selection by one item; up, down and Return work as on any Button. Touches are
/// the list's own, so this button keeps no touch rectangle.
/// </summary>
[RequireComponent(typeof(UIScrollList))]
public class ScrollListNavElement : Button
{
	UIScrollList scrollList;

	protected override void Start()
	{
		scrollList = GetComponent<UIScrollList>();
		manualInit = true;
		base.Start();
	}

	public override void UpdateKeys()
	{
		if (selected && scrollList.SelectedItem != null)
		{
			KeyCode arrow = InputGUI.ArrowPressed;
			if (arrow == KeyCode.LeftArrow || arrow == KeyCode.RightArrow)
			{
				int step = arrow == KeyCode.RightArrow ? 1 : -1;
				scrollList.ScrollToItemNumber(scrollList.SelectedItem.Index + step);
				return;
			}
		}
		base.UpdateKeys();
	}
}
