/*
 * A board tile that holds one element and an energy value, and shows that value in its label every
 * frame. When a collider tagged Player enters, the tile checks the player's element against its
 * own tables. If the tile overcomes that element, it drains the player by its energy and converts
 * the player if the player's energy goes negative. If it generates that element, it feeds the
 * player instead. ChangeElement keeps both tables and the sprite color in step with the tile's
 * element.
 */
using UnityEngine;
using TMPro;
public class Element : MonoBehaviour
{
    public enum Elements
    {
        Metal,
        Wood,
        Water,
        Fire,
        Earth
    }

    public Elements selfElement;
    public Elements generateElement;
    public Elements overcomeElement;

    public int energy;

    public TextMeshProUGUI ui;

    public int posiX;
    public int posiY;

    void Start()
    {
        ChangeElement(selfElement);
        // Runs after ChangeElement and replaces any value set in the inspector, so each tile
        // starts at 10.
        energy = 10;        
        ui.text = energy.ToString();
    }

    void Update()
    {
        ui.text=energy.ToString();
    }

    public void Generate(Player player)
    {
        player.energy += energy;
    }

    public void Overcome(Player player)
    {
        player.energy -= energy;
    }

    public void EnergyRunOut(Elements playerElement)
    {
        ChangeElement(playerElement);
        // Only reached with a negative energy, so negating leaves a positive amount under the new
        // element; for example -4 becomes 4.
        energy = -energy;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            Elements otherElement = collision.GetComponent<Player>().selfElement;
            if (otherElement == overcomeElement)
            {
                Overcome(collision.GetComponent<Player>());
                // Worked case: a Metal tile at 10 against a Wood player at 4 leaves the player at
                // -6, which turns it into Metal with 6.
                if (collision.GetComponent<Player>().energy < 0)
                {
                    collision.GetComponent<Player>().EnergyRunOut(selfElement);
                }
            }
            else if (otherElement == generateElement)
            {
                Generate(collision.GetComponent<Player>());
            }
        }
    }

    public void ChangeElement(Elements target)
    {
        selfElement = target;

        switch (target)
        {
            case Elements.Metal:
                generateElement = Elements.Water;
                overcomeElement = Elements.Wood;
                GetComponent<SpriteRenderer>().color = Color.white;
                break;
            case Elements.Wood:
                generateElement = Elements.Fire;
                overcomeElement = Elements.Earth;
                GetComponent<SpriteRenderer>().color = Color.green;
                break;
            case Elements.Water:
                generateElement = Elements.Wood;
                overcomeElement = Elements.Fire;
                GetComponent<SpriteRenderer>().color = new Color(0f, 0.7f, 1f);
                break;
            case Elements.Fire:
                generateElement = Elements.Earth;
                overcomeElement = Elements.Metal;
                GetComponent<SpriteRenderer>().color = Color.red;
                break;
            case Elements.Earth:
                generateElement = Elements.Metal;
                overcomeElement = Elements.Water;
                GetComponent<SpriteRenderer>().color = Color.yellow;
                break;
        }

    }
}
