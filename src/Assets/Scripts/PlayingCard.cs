using UnityEngine;

public class PlayingCard : BuildingObject {

	void Start () {
        name = "PlayingCard";           //Name the player card for reference
	}
}
