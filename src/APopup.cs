using UnityEngine;


/// <summary>
/// Base for popups managed by PopupManager; subclasses add their event listeners in OnOpen and
/// remove them in OnClose so that only the open popup reacts.
/// </summary>
public abstract class APopup : MonoBehaviour
{
    // Abstract methods:
    // Can't declare an abstract method in a non-abstract class

    public abstract POPUPTYPE GetPopupType();

    // Awake
    public virtual void Awake() {}

    //Start
    public virtual void Start() {}

    // OnUpdate
    public virtual void Update() { }

    // OnOpen
    public virtual void OnOpen() {}

    // OnClose
    public virtual void OnClose() {}

    // In Common methods


    // close
    public void Close()
    {
        PopupManager.Instance.CloseCurrentPopup();
    }
    

}
