// The start: does the editor's part. It registers the tile prefabs and builds scene 0 as the Unity
// scene would hold it, then plays one key a line from standard input and prints the screen.
using System;
using TMPro;
using UnityEngine;

public static class Program
{
    /// <summary>Registers the assets and loads scene 0.</summary>
    public static void LoadGame()
    {
        // One template per element, named after its enum value so the stub's Resources.Load finds
        // it; AddAsset takes it off the live list, so it gets no messages and no triggers.
        foreach (Element.Elements e in Enum.GetValues<Element.Elements>())
        {
            GameObject tile = new GameObject(e.ToString());
            Element element = tile.AddComponent<Element>();
            element.selfElement = e;
            tile.AddComponent<SpriteRenderer>();
            // The collider lets the engine's trigger pass notice the player on this tile's square.
            tile.AddComponent<Collider2D>();
            element.ui = tile.AddComponent<TextMeshProUGUI>();
            Engine.AddAsset(tile);
        }
        // Play builds scene 0 and sends Awake; Start waits for the first Frame.
        Engine.Play(BuildScene);
    }

    public static void BuildScene()
    {
        // Print and the tests find it with GameObject.Find under this name.
        GameManager gm = new GameObject(nameof(GameManager)).AddComponent<GameManager>();
        gm.mapX = 5;
        gm.mapY = 4;
        gm.map = new GameObject("Map").transform;
        gm.Total = Text("Total", "");
        gm.ToWin = Text("ToWin", "");
        gm.Metal = Text("Metal", "");
        gm.Wood = Text("Wood", "");
        gm.Water = Text("Water", "");
        gm.Fire = Text("Fire", "");
        gm.Earth = Text("Earth", "");
        gm.panel = new GameObject("Panel");
        // Print adds the win or lose line only while the panel is active.
        gm.panel.SetActive(false);
        gm.winUI = Text("WinUI", "You win");
        gm.loseUI = Text("LoseUI", "You lose");
        gm.description = Text("Description", "");

        GameObject pe = new GameObject("Player") { tag = "Player" };
        pe.transform.position = gm.map.position;
        gm.player = pe.AddComponent<Player>();
        gm.player.startEnergy = 10;
        gm.player.peSprite = pe.AddComponent<SpriteRenderer>();
        pe.AddComponent<Collider2D>();
        gm.player.peTitle = Text("PeTitle", "");
        gm.player.peEnergy = Text("PeEnergy", "");
    }

    private static TextMeshProUGUI Text(string name, string text)
    {
        TextMeshProUGUI ui = new GameObject(name).AddComponent<TextMeshProUGUI>();
        ui.text = text;
        return ui;
    }

    /// <summary>A frame with the key down, then a frame with none, so the trade and the tally land.</summary>
    public static void Press(KeyCode key)
    {
        Engine.Frame(key);
        Engine.Frame(KeyCode.None);
    }

    public static void Main()
    {
        LoadGame();
        // Runs Start before the first print.
        Engine.Frame(KeyCode.None);
        Print();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Lines are trimmed and matched case-insensitively, so "d" gives KeyCode.D; a line
            // naming no key leaves Array.Find's default, KeyCode.None, so the press is two empty
            // frames.
            Press(Array.Find(Enum.GetValues<KeyCode>(), k => k.ToString().Equals(line.Trim(), StringComparison.OrdinalIgnoreCase)));
            // Checked before printing, so the press that set quit ends the run with no screen.
            if (Engine.quit)
            {
                return;
            }
            Print();
        }
    }

    private static void Print()
    {
        GameManager gm = GameObject.Find(nameof(GameManager)).GetComponent<GameManager>();
        Vector3 pe = gm.player.transform.position;
        // Rows run from the top y down, so row 0 prints last, at the bottom.
        for (int y = gm.mapY - 1; y >= 0; y--)
        {
            string row = "";
            for (int x = 0; x < gm.mapX; x++)
            {
                Element tile = Array.Find(gm.list, e => e.transform.position.x == x && e.transform.position.y == y);
                // Each cell is a marker, the element name padded to six and the energy text
                // right-aligned in three: the player on a Metal tile at 10 gives " @Metal  10".
                row += (pe.x == x && pe.y == y ? " @" : "  ") + tile.selfElement.ToString().PadRight(6) + tile.ui.text.PadLeft(3);
            }
            Console.WriteLine(row);
        }
        Console.WriteLine($"Total {gm.Total.text}  ToWin {gm.ToWin.text}  Metal {gm.Metal.text}  Wood {gm.Wood.text}  Water {gm.Water.text}  Fire {gm.Fire.text}  Earth {gm.Earth.text}");
        Console.WriteLine($"Player {gm.player.peTitle.text} {gm.player.peEnergy.text}");
        if (gm.panel.activeSelf)
        {
            Console.WriteLine((gm.winUI.gameObject.activeSelf ? gm.winUI.text : gm.loseUI.text) + ": " + gm.description.text);
        }
        Console.WriteLine();
    }
}
