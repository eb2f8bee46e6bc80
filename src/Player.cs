/*
 * A player that steps across the grid with an element and an energy value, and trades energy with
 * the tiles it touches. Update refreshes its panel and moves one unit per key press within the map
 * bounds. OnTriggerEnter2D records the touched tile's grid position and applies the player's side
 * of the element rules to that tile.
 */
using UnityEngine;
using TMPro;

public class Player : MonoBehaviour
{

    public GameManager gm;
    public int maxEnergy;
    public int startEnergy;
    public int energy;
    public Element.Elements selfElement;
    public Element.Elements generateElement;
    public Element.Elements overcomeElement;

    public int posiX;
    public int posiY;

    public int lastStep;

    public SpriteRenderer peSprite;
    public TextMeshProUGUI peTitle;
    public TextMeshProUGUI peEnergy;

    void Start()
    {
        // Finds the scene object named GameManager, replacing any reference set in the inspector;
        // its map size bounds movement.
        gm= GameObject.Find(nameof(GameManager)).GetComponent<GameManager>(); 
        energy = startEnergy;
        // -1 matches no direction, so the first move is never blocked.
        lastStep = -1;
        ChangeElement(selfElement);
    }

    void Update()
    {
        UpdateUI();

        // lastStep codes are 0 up, 1 down, 2 left and 3 right. Each key is refused right after its
        // opposite move, so the player cannot step straight back, and the else-if chain handles at
        // most one key per frame.
        if (Input.GetKeyDown(KeyCode.W)&& lastStep!=1)
        {
            // posiY comes from the last tile entered, not from the transform, so the bounds follow
            // the tile grid.
            if (posiY < gm.mapY-1)
            {
                transform.position += Vector3.up;
                lastStep = 0;
            }
            
        }
        else if (Input.GetKeyDown(KeyCode.S) && lastStep != 0)
        {
            if (posiY > 0)
            {
                transform.position -= Vector3.up;
                lastStep = 1;
            }
        }
        else if(Input.GetKeyDown(KeyCode.A) && lastStep != 3)
        {
            if (posiX > 0)
            {
                transform.position -= Vector3.right;
                lastStep = 2;
            }
        }
        else if(Input.GetKeyDown(KeyCode.D) && lastStep != 2)
        {
            if (posiX < gm.mapX-1)
            {
                transform.position += Vector3.right;
                lastStep = 3;
            }
        }
    }

    private void UpdateUI()
    {
        switch (selfElement)
        {
            case Element.Elements.Metal:
                peSprite.color = Color.white;
                break;
            case Element.Elements.Wood:
                peSprite.color = Color.green;
                break;
            case Element.Elements.Water:
                peSprite.color = new Color(0f,0.7f,1f);
                break;
            case Element.Elements.Fire:
                peSprite.color = Color.red;
                break;
            case Element.Elements.Earth:
                peSprite.color = Color.yellow;
                break;
        }
        peTitle.text = selfElement.ToString();
        peEnergy.text = energy.ToString();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Element target = collision.GetComponent<Element>();
        Element.Elements otherElement = target.selfElement;

        posiX = target.posiX;
        posiY = target.posiY;

        if(otherElement == overcomeElement)
        {
            // Worked case: a Fire player at 15 against a Metal tile at 10 leaves the tile at -5,
            // which turns it into Fire with 5.
            target.energy -=energy;
            if (target.energy < 0)
            {
                target.EnergyRunOut(selfElement);
            }
        }
        else if(otherElement == generateElement)
        {
            target.energy += energy;
        }
    }

    /// <summary>
    /// A tile calls this only after the player's energy has gone negative, so negating gives a
    /// positive amount under the winning element.
    /// </summary>
    public void EnergyRunOut(Element.Elements otherElement)
    {
        ChangeElement(otherElement);
        energy = -energy;
    }

    /// <summary>
    /// Uses the same tables as Element.ChangeElement; the sprite color is set separately in
    /// UpdateUI.
    /// </summary>
    public void ChangeElement(Element.Elements target)
    {
        selfElement = target;

        switch (target)
        {
            case Element.Elements.Metal:
                generateElement = Element.Elements.Water;
                overcomeElement = Element.Elements.Wood;
                break;
            case Element.Elements.Wood:
                generateElement = Element.Elements.Fire;
                overcomeElement = Element.Elements.Earth;
                break;
            case Element.Elements.Water:
                generateElement = Element.Elements.Wood;
                overcomeElement = Element.Elements.Fire;
                break;
            case Element.Elements.Fire:
                generateElement = Element.Elements.Earth;
                overcomeElement = Element.Elements.Metal;
                break;
            case Element.Elements.Earth:
                generateElement = Element.Elements.Metal;
                overcomeElement = Element.Elements.Water;
                break;
        }

    }
}
