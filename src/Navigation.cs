using UnityEngine;

/// <summary>
/// Switches menu panels by toggling their active state and sets EventBack.BackBehaviour so the back
/// button returns to the screen that opened the current one.
/// </summary>
public class Navigation : MonoBehaviour {

	public GameObject mainMenu;
	public GameObject settings;
	public GameObject shop;
	public GameObject rooms;
	public GameObject roomPasswordWindow;
	public GameObject roomNickWindow;
	public GameObject stats;
	public GameObject messagePanel;
	public GameObject moreSettings;
	public GameObject tutorial;
	public GameObject statsBlend;
	public GameObject registerWindow;
	public GameObject loginWindow;	
	public GameObject changeWindow;

	// Ukrywa wszystkie otwarte okna
	public void CloseAllWindows()
	{
		changeWindow.SetActive (false);
		loginWindow.SetActive (false);
		registerWindow.SetActive (false);
		statsBlend.SetActive (false);
		tutorial.SetActive (false);
		moreSettings.SetActive (false);
		stats.SetActive (false);
		rooms.SetActive (false);
		shop.SetActive (false);
		settings.SetActive (false);
		mainMenu.SetActive (false);
	}

	// przejscie z menu do ustawien
	public void GoToSettings(){	
		GUAInterface.ChangeScreen("MainMenuSettings");
		// Back from settings leads to the main menu; every screen reached from settings points
		// back here.
		EventBack.BackBehaviour = () => {GoToMainFromSettings();};
		mainMenu.SetActive(false);	
		settings.SetActive(true);
	}

	// przejscie z ustawien do menu 
	public void GoToMainFromSettings(){	
		GUAInterface.ChangeScreen("MainMenu");
		// Null means the back button has no screen-level action while the main menu is shown.
		EventBack.BackBehaviour = null;
		settings.SetActive(false);
		mainMenu.SetActive(true);
	}

	// przejscie z menu do sklepu
	public void GoToShop(){
		EventBack.BackBehaviour = () => {GoToMainFromShop();};
		mainMenu.SetActive(false);
		shop.SetActive(true);
	}

	// Wyświetla zakładkę o podanej nazwie w sklepie
	public void GoToTabInShop(string tabName){
		ShopWindow shopWindow = shop.GetComponent<ShopWindow> ();
		if (shopWindow != null) {
			ShopTab shopTab = shopWindow.GetShopTabByName (tabName);
			if (shopTab != null) {
				shopTab.SwitchTab ();
			}
		}
	}

	// Wyświetla zakładkę o podanej nazwie w sklepie przy włączeniu
	public void GoToTabAfterEnable(string tabName){
		ShopWindow shopWindow = shop.GetComponent<ShopWindow> ();
		if (shopWindow != null) {
			shopWindow.openTabWhenEnable = tabName;
		}
	}

    // Wyświetla zakładkę o podanej nazwie w sklepie
    public void GoToLastTabInShop()
    {
        ShopWindow shopWindow = shop.GetComponent<ShopWindow>();
        if (shopWindow != null)
        {
            ShopTab shopTab = shopWindow.GetLastTab();
            if (shopTab != null)
            {
                shopTab.SwitchTab();
            }
        }
    }

    // przejscie ze sklepu do menu
    public void GoToMainFromShop(){
		EventBack.BackBehaviour = null;
		shop.SetActive(false);
		mainMenu.SetActive(true);
		// The profile is saved on leaving the shop so purchases or changes made there reach the
		// device.
		ProfilesManager.SaveProfileInDevice ();
	}
	
	// przejscie z ustawien do pokoi
	public void GoToRoomsFromSettings(){
		EventBack.BackBehaviour = () => {GoToSettingsFromRooms();};
		settings.SetActive(false);
		rooms.SetActive(true);
	}
	
	// przejscie z pokoi do ustawien
	public void GoToSettingsFromRooms(){
		EventBack.BackBehaviour = () => {GoToMainFromSettings();};
		rooms.SetActive(false);
		settings.SetActive(true);
	}
	
	// przejscie z ustawien do statystyk
	public void GoToStatsFromSettings(){
		EventBack.BackBehaviour = () => {GoToSettingsFromStats();};
		
		// Stats shows server messages only while open; the flag is cleared again in
		// GoToSettingsFromStats.
		MasterServerClient masterServerClient = FindObjectOfType<MasterServerClient>();
		if( masterServerClient != null )
			masterServerClient.ShowMessage = true;
		
		settings.SetActive(false);
		stats.SetActive(true);
	}
	
	// przejscie ze statystyk do ustawien
	public void GoToSettingsFromStats(){

		EventBack.BackBehaviour = () => {GoToMainFromSettings();};
		
		MasterServerClient masterServerClient = FindObjectOfType<MasterServerClient>();
		if( masterServerClient != null )
			masterServerClient.ShowMessage = false;
		
		stats.SetActive(false);
		settings.SetActive(true);
	}
	
	// przejscie z ustawien do pozostałego
	public void GoToMoreSettingsFromSettings(){
		EventBack.BackBehaviour = () => {GoToSettingsFromMoreSettings();};
		settings.SetActive(false);
		moreSettings.SetActive(true);
	}
	
	// przejscie z pozostałego do ustawien
	public void GoToSettingsFromMoreSettings(){
		EventBack.BackBehaviour = () => {GoToMainFromSettings();};
		moreSettings.SetActive(false);
		settings.SetActive(true);
	}
	
	// przejscie z ustawien do poradnika
	public void GoToTutorialFromSettings(){
		EventBack.BackBehaviour = () => {GoToSettingsFromTutorial();};
		settings.SetActive(false);
		tutorial.SetActive(true);
	}
	
	// przejscie z poradnika do ustawien
	public void GoToSettingsFromTutorial(){
		EventBack.BackBehaviour = () => {GoToMainFromSettings();};
		tutorial.SetActive(false);
		settings.SetActive(true);
	}

	// Otwiera okno rejestracji
	public void OpenRegisterWindow()
	{
		EventBack.BackBehaviour = () => {CloseRegisterWindow();};
		statsBlend.SetActive (true);
		registerWindow.SetActive (true);
	}

	// Zamyka okno rejestracji
	public void CloseRegisterWindow()
	{
		// Closing a login, register or change window over the stats screen makes back leave stats
		// for settings.
		EventBack.BackBehaviour = () => {GoToSettingsFromStats();};
		registerWindow.SetActive (false);
		statsBlend.SetActive (false);
	}

	// Otwiera okno logowania
	public void OpenLoginWindow()
	{
		EventBack.BackBehaviour = () => {CloseLoginWindow();};
		statsBlend.SetActive (true);
		loginWindow.SetActive (true);
	}

	// Zamyka okno logowania
	public void CloseLoginWindow()
	{
		EventBack.BackBehaviour = () => {GoToSettingsFromStats();};
		loginWindow.SetActive (false);
		statsBlend.SetActive (false);
	}

	// Otwiera okno zmiany danych
	public void OpenChangeWindow()
	{
		EventBack.BackBehaviour = () => {CloseChangeWindow();};
		statsBlend.SetActive (true);
		changeWindow.SetActive (true);
	}

	// Zamyka okno zmiany danych
	public void CloseChangeWindow()
	{
		EventBack.BackBehaviour = () => {GoToSettingsFromStats();};
		changeWindow.SetActive (false);
		statsBlend.SetActive (false);
	}

    public void GoToPlayerAccount()
    {
        // Order matters: GoToSettings sets the main menu state first, then the stats step replaces
        // the back action and panel.
        GoToSettings();
        GoToStatsFromSettings();
    }
}
