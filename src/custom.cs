/*
 * Hero shop screen. The "hero" key holds the selected index, and a non-zero "hero" + index key
 * marks that hero as owned. Start and OnEnable highlight the selected button. SelectHero switches
 * to an owned hero. For a hero not yet owned, it buys it if the saved coins cover cost[index], and
 * otherwise turns that button red. btns and cost share the same hero indexes.
 */
using UnityEngine;
using UnityEngine.UI;

public class custom : MonoBehaviour
{
    public int[] cost;
    public GameObject NotEnough;
    public Button[] btns;
    public Text cointTxt;
    public Text cointTxt1;

    // Start is called before the first frame update
    void Start()
    {
        btns[PlayerPrefs.GetInt("hero")].image.color = new Color32(0, 223, 255, 255);
        btns[PlayerPrefs.GetInt("hero")].transform.GetChild(0).GetComponent<Text>().text = "Selected";
    }

    void OnEnable()
    {
        btns[PlayerPrefs.GetInt("hero")].image.color = new Color32(0, 223, 255, 255);
        btns[PlayerPrefs.GetInt("hero")].transform.GetChild(0).GetComponent<Text>().text = "Selected";
        // Both coin labels show the saved total.
        cointTxt1.text = cointTxt.text = PlayerPrefs.GetInt("coin").ToString();
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    public void SelectHero(int index)
	{
        int coin = PlayerPrefs.GetInt("coin");
        if(PlayerPrefs.GetInt("hero"+index) != 0)
		{
            // The old selection is reset to "Select" before "hero" is overwritten, because the new
            // index replaces the only record of which button to reset.
            btns[PlayerPrefs.GetInt("hero")].image.color = new Color32(255, 185, 0, 255);
            btns[PlayerPrefs.GetInt("hero")].transform.GetChild(0).GetComponent<Text>().text = "Select";

            PlayerPrefs.SetInt("hero", index);
            btns[PlayerPrefs.GetInt("hero")].image.color = new Color32(0, 223, 255, 255);
            btns[PlayerPrefs.GetInt("hero")].transform.GetChild(0).GetComponent<Text>().text = "Selected";
        }
        else
		{
            if(coin >= cost[index])
			{
                PlayerPrefs.SetInt("hero"+index, 1);

                btns[PlayerPrefs.GetInt("hero")].image.color = new Color32(255, 185, 0, 255);
                btns[PlayerPrefs.GetInt("hero")].transform.GetChild(0).GetComponent<Text>().text = "Select";
                PlayerPrefs.SetInt("hero", index);
                btns[PlayerPrefs.GetInt("hero")].image.color = new Color32(0, 223, 255, 255);
                btns[PlayerPrefs.GetInt("hero")].transform.GetChild(0).GetComponent<Text>().text = "Selected";

                // The coins are deducted after the hero is marked owned, and coin >= cost[index]
                // keeps the total from going below zero.
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") - cost[index]);
                cointTxt1.text = cointTxt.text = PlayerPrefs.GetInt("coin").ToString();
            }
			else
			{
                btns[index].image.color = Color.red;
                btns[index].transform.GetChild(0).GetComponent<Text>().text = "Not enough";
            }
        }
	}
}
