/*
 * Builds a shuffled board of element tiles, then tallies each element's share of the total tile
 * energy every frame and ends the game once any element holds at least half. Awake loads one
 * prefab per element, Start calls GenerateMap and caches the tiles in list, and Update reads that
 * cache each frame. The player's current element decides whether a takeover counts as a win or a
 * loss. R reloads the first scene and Escape quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameManager : MonoBehaviour
{

    public int[] elementCounts;
    public GameObject[] elementPrefabs;
    public Element[] list;
    public Transform map;
    public int mapX;
    public int mapY;

    public int TotalEnergy;
    public int MetalEnergy;
    public int EarthEnergy;
    public int FireEnergy;
    public int WaterEnergy;
    public int WoodEnergy;

    public TextMeshProUGUI Total;
    public TextMeshProUGUI ToWin;
    public TextMeshProUGUI Metal;
    public TextMeshProUGUI Wood;
    public TextMeshProUGUI Water;
    public TextMeshProUGUI Fire;
    public TextMeshProUGUI Earth;

    public Player player;
    public GameObject panel;
    public TextMeshProUGUI loseUI;
    public TextMeshProUGUI winUI;
    public TextMeshProUGUI description;

    private void Awake()
    {
        elementCounts = new int[] { 0, 0, 0, 0, 0 };
        // Loaded in enum order, so indices 0 to 4 match the numeric values of Metal through Earth;
        // GenerateMap relies on this when it picks a prefab by index.
        elementPrefabs = new GameObject[] { Resources.Load<GameObject>(nameof(Element.Elements.Metal)),
                                            Resources.Load<GameObject>(nameof(Element.Elements.Wood)),
                                            Resources.Load<GameObject>(nameof(Element.Elements.Water)),
                                            Resources.Load<GameObject>(nameof(Element.Elements.Fire)),
                                            Resources.Load<GameObject>(nameof(Element.Elements.Earth))
        };
        // Sized from the inspector values, and Start passes the same values to GenerateMap, so
        // there is one slot per tile.
        list = new Element[mapX*mapY];
    }

    private void Start()
    {
        GenerateMap(map.position, mapX, mapY);

        // A refused size builds no tiles, so the board stays empty.
        if (map.childCount == 0)
        {
            list = new Element[0];
            return;
        }

        for (int i = 0; i < list.Length; i++)
        {
            // Assumes the map holds exactly the generated tiles, in creation order; any other
            // child breaks this lookup.
            list[i] = map.GetChild(i).GetComponent<Element>();
        }

        // The player starts as the element of the first tile created, which sits in column 0, row
        // 0.
        player.ChangeElement(list[0].selfElement);
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(0);
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        TotalEnergy = 0;
        MetalEnergy = 0;
        WoodEnergy = 0;
        WaterEnergy = 0;
        FireEnergy = 0;
        EarthEnergy = 0;

        for (int i = 0;i<list.Length; i++)
        {
            TotalEnergy += list[i].energy;

            switch (list[i].selfElement)
            {
                case Element.Elements.Metal:
                    MetalEnergy += list[i].energy;
                    break;
                case Element.Elements.Wood:
                    WoodEnergy += list[i].energy;
                    break;
                case Element.Elements.Water:
                    WaterEnergy += list[i].energy;
                    break;
                case Element.Elements.Fire:
                    FireEnergy += list[i].energy;
                    break;
                case Element.Elements.Earth:
                    EarthEnergy += list[i].energy;
                    break;
            }
        }

        Total.text = TotalEnergy.ToString();
        // Shown as a float so an odd total keeps its half; for example, a total of 45 shows 22.5.
        ToWin.text = (TotalEnergy/2f).ToString();
        Metal.text = MetalEnergy.ToString();
        Wood.text = WoodEnergy.ToString();
        Water.text = WaterEnergy.ToString();
        Fire.text = FireEnergy.ToString();
        Earth.text = EarthEnergy.ToString();

        // An empty board has no element to take over.
        if (list.Length == 0)
        {
            return;
        }

        // Every element is tested in turn, so two elements at exactly half each both reach Win or
        // Lose in the same frame and the later call sets the text and label.
        if (MetalEnergy >= TotalEnergy / 2f)
        {
            if(player.selfElement == Element.Elements.Metal)
            {
                Win(Element.Elements.Metal);
            }
            else
            {
                Lose(Element.Elements.Metal);
            }
        }
        if (WoodEnergy >= TotalEnergy / 2f)
        {
            if (player.selfElement == Element.Elements.Wood)
            {
                Win(Element.Elements.Wood);
            }
            else
            {
                Lose(Element.Elements.Wood);
            }
        }
        if (WaterEnergy >= TotalEnergy / 2f)
        {
            if (player.selfElement == Element.Elements.Water)
            {
                Win(Element.Elements.Water);
            }
            else
            {
                Lose(Element.Elements.Water);
            }
        }
        if (FireEnergy >= TotalEnergy / 2f)
        {
            if (player.selfElement == Element.Elements.Fire)
            {
                Win(Element.Elements.Fire);
            }
            else
            {
                Lose(Element.Elements.Fire);
            }
        }
        if (EarthEnergy >= TotalEnergy / 2f)
        {
            if (player.selfElement == Element.Elements.Earth)
            {
                Win(Element.Elements.Earth);
            }
            else
            {
                Lose(Element.Elements.Earth);
            }
        }
    }

    /// <summary>
    /// Shows the panel with the win label; the description names the element that reached half,
    /// which here is the player's own.
    /// </summary>
    public void Win(Element.Elements most)
    {
        panel.SetActive(true);
        winUI.gameObject.SetActive(true);
        loseUI.gameObject.SetActive(false);
        description.text = most.ToString() + " take over the world!";
    }

    /// <summary>
    /// Uses the same panel as Win with the labels swapped; the named element is one the player does
    /// not hold.
    /// </summary>
    public void Lose(Element.Elements most)
    {
        panel.SetActive(true);
        loseUI.gameObject.SetActive(true);
        winUI.gameObject.SetActive(false);
        description.text = most.ToString() + " take over the world!";
    }

    public void GenerateMap(Vector3 leftBottomCorner, int width, int length)
    {

        // Refuses any tile count not divisible by five by comparing integer and real division: 4
        // by 3 gives 2 against 2.4 and returns, while 5 by 4 gives 4 against 4.0 and goes on.
        if (width * length / 5 != width * length * 1.0 / 5)
        {
            return;
        }

        for (int i = 0; i < 5; i++)
        {
            elementCounts[i] = 0;
        }

        // Each element is capped at a fifth of the tiles, and the five caps add up to the whole
        // count, so every element ends with exactly max tiles.
        int max = width*length / 5;

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                int index = Random.Range(0, 5);
                // Rerolls until it finds an element below its cap; one always remains while tiles
                // are left to place.
                while (elementCounts[index] >= max)
                {
                    index = Random.Range(0, 5);
                }
                elementCounts[index]++;
                // Tiles are created column by column, so child index i * length + j holds column
                // i, row j, which is the order Start reads back.
                GameObject ele = Instantiate(elementPrefabs[index], new Vector3(leftBottomCorner.x + i, leftBottomCorner.y+j), Quaternion.identity, map);
                ele.GetComponent<Element>().posiX = i;
                ele.GetComponent<Element>().posiY = j;
            }
        }
    }
}
