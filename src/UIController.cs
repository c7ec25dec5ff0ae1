/*
 * Counts open interactive screens through one lazily created instance, turning the EventSystem
 * object on while the count is above zero and off at zero.
 */
using UnityEngine;

/// <summary>
/// Класс отвечает за регулировку блокировки интерактивности UI
/// </summary>
class UIController
{
    private int _countInteractiveUI = 0;
    private GameObject _eventSystem;
 
    
    UIController()
    {
        // The lookup runs once, on the first Instance call; if no root EventSystem exists then,
        // checkEventSystem does nothing.
        _eventSystem = GameObject.Find("/EventSystem");        
	}
    
    static UIController instance = null;
    public static UIController Instance()
    {
		if (instance == null) {
            instance = new UIController();	

        }
        return instance;

	}

    public void use()
	{
        _countInteractiveUI++;  
        checkEventSystem();
    }

    public void release()
	{
        _countInteractiveUI--;
        // Clamping means extra release calls cannot leave a following use at zero with input still
        // off.
        if (_countInteractiveUI < 0)
            _countInteractiveUI = 0;

        checkEventSystem();
    }

    public void checkEventSystem()
	{
        if (_eventSystem == null)
            return;        

        if(_countInteractiveUI==0)		
            _eventSystem.SetActive(false);
		else
            _eventSystem.SetActive(true);
    }
}
