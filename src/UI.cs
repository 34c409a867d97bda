using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen overlay that listens to Game events; Game.game must already exist when Awake runs, since
/// the handlers subscribe there.
/// </summary>
public class UI : MonoBehaviour {
	public Text wood, iron, food, gold; // Resources UI text
	public CanvasGroup buildingInfoPopup, marketPopup; // Build info popup
    /// <summary>
    /// Only marketAlpha gets the explicit zero; popupAlpha starts at the float default of zero
    /// anyway.
    /// </summary>
    private float popupAlpha,marketAlpha = 0;
    public Text description, reqWood, reqIron, reqFood, reqGold, destroyButtonText, marketButtonText; // Build info popup children
    public Text dayText, popText; // Day and population text
    public bool isMarket;
    public Text title,subtitle;
    // Awake
    void Awake() {	    
	    Game.game.OnStockUpdate += UpdateResourcesUI; // When the resources update...
	    Game.game.OnDayUpdate += UpdateDay; // When the day goes up...
        Game.game.OnFolksUpdate += UpdatePop; // When the number of folks changes...
        Game.game.OnGameOver += ShowGameOver; 
        // The popup starts hidden instantly; Update then eases it toward popupAlpha.
        buildingInfoPopup.alpha = 0f;

        // When the values change...
        UpdateResourcesUI(); // ...update the resources UI
    }

    // Update day in the UI
    void UpdateDay() {
        // Shown one-based, so internal day 0 reads "Day 1".
        dayText.text = "Day "+(Game.game.day+1);
    }
    void UpdatePop()
    {
        popText.text = "Population " + Game.game.folks.Count;
    }

    void ShowGameOver(bool hasWon)
    {
        // The trigger name must match the Animator parameter exactly, or nothing plays.
        GetComponent<Animator>().SetTrigger("Game Over");
        subtitle.text = hasWon? "Congratulations!" : "Too bad...";
        title.text = hasWon? "The town prospers!" : "The town perished";
    }
    
    // Update
    void Update() {	    
	    // Smoothly transition to the popup alpha
	    buildingInfoPopup.alpha = Mathf.Lerp(buildingInfoPopup.alpha, popupAlpha, Time.deltaTime*12);
        // Rewritten every frame so the label follows isBuilding without needing an event.
        destroyButtonText.text = Game.game.isBuilding ? "Destroy" : "Cancel";
        // A factor of deltaTime*12 closes about a fifth of the gap per frame at 60 fps, so the
        // fade is frame-rate dependent and only approaches its target.
        marketPopup.alpha = Mathf.Lerp(marketPopup.alpha, isMarket ? 1 : 0, Time.deltaTime * 12);
        
    }
	
	// Update Resources UI
	void UpdateResourcesUI() {
        /* Update UI text with new values
         * 0 - Wood
         * 1 - Iron
         * 2 - Food
         * 3 - Gold
         */	    
		wood.text = Game.game.stockedResources.resources[0].value.ToString();
	    // Indices follow the order listed above, not the order of these lines.
	    food.text = Game.game.stockedResources.resources[2].value.ToString();
		gold.text = Game.game.stockedResources.resources[3].value.ToString();
		iron.text = Game.game.stockedResources.resources[1].value.ToString();
	}

    public void ToggleMarket() {
        isMarket = !isMarket;
        marketButtonText.text = !isMarket ? "Market" : "Back";
        // Buttons are disabled while hidden, since a faded group with alpha 0 still receives
        // clicks.
        foreach (Button b in marketPopup.GetComponentsInChildren<Button>())
        {
            b.interactable = isMarket;
        }
    }
	
    // Toggle the building info popup on
    public void ToggleBuildingInfoOn(int buildingID) {
        popupAlpha = 1f;
        description.text = Game.game.buildings[buildingID].description;
        reqWood.text = "Wood "+ Game.game.buildings[buildingID].requiredResources.resources[0].value;
        reqIron.text = "Iron "+ Game.game.buildings[buildingID].requiredResources.resources[1].value;
        reqFood.text = "Food "+ Game.game.buildings[buildingID].requiredResources.resources[2].value;
        reqGold.text = "Gold "+ Game.game.buildings[buildingID].requiredResources.resources[3].value;
        // Resources costing zero are hidden, so a building needing only wood shows a single line.
        reqWood.gameObject.SetActive(Game.game.buildings[buildingID].requiredResources.resources[0].value > 0);
        reqIron.gameObject.SetActive(Game.game.buildings[buildingID].requiredResources.resources[1].value > 0);
        reqFood.gameObject.SetActive(Game.game.buildings[buildingID].requiredResources.resources[2].value > 0);
        reqGold.gameObject.SetActive(Game.game.buildings[buildingID].requiredResources.resources[3].value > 0);
        
    }

    // Toggle the building info popup off
    public void ToggleBuildingInfoOff() {
        popupAlpha = 0f;
    }
}
