using UnityEngine;

/// <summary>
/// Base for components that toggle a selection state through Select and Unselect.
/// </summary>
public abstract class SelectedComponent : MonoEnhance {
	
	//set selection state
	public abstract void Select();
	
	//unset selection state
	public abstract void Unselect();
	
}
