/*
 * Drives the game headless through the stub engine and checks the board it builds, moving, the
 * energy trade on entering a tile, the tally, winning or losing, restarting with R and quitting
 * with Escape. Each test starts from Load, changes tiles or the player directly, then steps frames
 * with Engine.Frame or Program.Press and reads the results back from the live components and their
 * texts. Tiles are picked by their posiX and posiY fields, not by their place in the list.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Element.Elements;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// LoadGame replaces the previous test's templates by name and rebuilds scene 0; the empty
    /// frame then runs Start, so every behaviour is set up before the test touches it.
    /// </summary>
    private static GameManager Load()
    {
        Program.LoadGame();
        Engine.Frame(KeyCode.None);
        return GameObject.Find(nameof(GameManager)).GetComponent<GameManager>();
    }

    private static Element TileAt(GameManager gm, int x, int y)
    {
        return Array.Find(gm.list, t => t.posiX == x && t.posiY == y);
    }

    [Fact]
    public void LoadingTheSceneBuildsAnEvenBoardOfTilesAtTen()
    {
        GameManager gm = Load();

        // Five by four squares make 20 tiles, four for each of the five elements.
        Assert.Equal(20, gm.list.Length);
        Assert.All(Enum.GetValues<Element.Elements>(), e => Assert.Equal(4, gm.list.Count(t => t.selfElement == e)));
        Assert.All(gm.list, t =>
        {
            Assert.Equal(10, t.energy);
            Assert.Equal("10", t.ui.text);
            Assert.Equal(new Vector3(t.posiX, t.posiY), t.transform.position);
            Assert.InRange(t.posiX, 0, gm.mapX - 1);
            Assert.InRange(t.posiY, 0, gm.mapY - 1);
        });
        Assert.Equal(20, gm.list.Select(t => (t.posiX, t.posiY)).Distinct().Count());
        Assert.Equal(new Vector3(0, 0), gm.list[0].transform.position);
        Assert.Equal(gm.list[0].selfElement, gm.player.selfElement);
    }

    [Fact]
    public void GenerateMapBuildsNothingWhenTheTileCountIsNotAMultipleOfFive()
    {
        GameManager gm = Load();

        // Nine squares are not a multiple of five, so the counts from the loaded board stay at
        // four each.
        gm.GenerateMap(gm.map.position, 3, 3);

        Assert.Equal(new[] { 4, 4, 4, 4, 4 }, gm.elementCounts);

        // This builder shrinks the map to 3 by 3 before Awake; the press then runs Start and
        // Update on it.
        Engine.Play(() =>
        {
            Program.BuildScene();
            GameManager sized = GameObject.Find(nameof(GameManager)).GetComponent<GameManager>();
            (sized.mapX, sized.mapY) = (3, 3);
        });
        Program.Press(KeyCode.D);

        gm = GameObject.Find(nameof(GameManager)).GetComponent<GameManager>();
        Assert.Equal((0, 0), (gm.map.childCount, gm.list.Length));
        Assert.Equal(("0", "0"), (gm.Total.text, gm.ToWin.text));
        Assert.False(gm.panel.activeSelf);
    }

    [Fact]
    public void KeysMoveOneTileButNeitherStraightBackNorOffTheBoard()
    {
        Player pe = Load().player;
        (KeyCode, int, int)[] steps =
        {
            (KeyCode.D, 1, 0), (KeyCode.A, 1, 0), (KeyCode.D, 2, 0), (KeyCode.D, 3, 0), (KeyCode.D, 4, 0),
            (KeyCode.D, 4, 0), (KeyCode.W, 4, 1), (KeyCode.W, 4, 2), (KeyCode.W, 4, 3), (KeyCode.W, 4, 3),
            (KeyCode.S, 4, 3), (KeyCode.A, 3, 3)
        };

        // From (0, 0): the A just after a D would go straight back and is refused, the fifth D and
        // the fourth W meet the right and top edges, the S just after a W is refused, and the last
        // A reaches (3, 3).
        foreach ((KeyCode key, int x, int y) in steps)
        {
            Program.Press(key);
            Assert.Equal((key, x, y), (key, pe.posiX, pe.posiY));
            Assert.Equal(new Vector3(x, y), pe.transform.position);
        }
    }

    [Fact]
    public void APlayerThatOvercomesATileBelowZeroTakesItOver()
    {
        GameManager gm = Load();
        Element tile = TileAt(gm, 1, 0);
        tile.ChangeElement(Wood);
        gm.player.ChangeElement(Metal);
        // Metal overcomes Wood, so 15 against the tile's 10 should turn the tile Metal at 5 while
        // the player keeps Metal at 15.
        gm.player.energy = 15;

        Program.Press(KeyCode.D);

        Assert.Equal((Metal, Water, Wood, 5), (tile.selfElement, tile.generateElement, tile.overcomeElement, tile.energy));
        Assert.Equal(Color.white, tile.GetComponent<SpriteRenderer>().color);
        Assert.Equal("5", tile.ui.text);
        Assert.Equal((Metal, 15), (gm.player.selfElement, gm.player.energy));
    }

    /// <summary>
    /// Rows read player element and energy, tile element and energy, then both after: equal energy
    /// brings the overcome side to 0 with no change of element, a stronger Metal tile turns a Wood
    /// player Metal at the difference of 5, a Water tile and a Metal player on Earth each rise to
    /// 20, and the same element changes nothing.
    /// </summary>
    [Theory]
    [InlineData(Metal, 10, Wood, 10, Metal, 10, Wood, 0)]
    [InlineData(Wood, 10, Metal, 15, Metal, 5, Metal, 15)]
    [InlineData(Wood, 10, Metal, 10, Wood, 0, Metal, 10)]
    [InlineData(Metal, 10, Water, 10, Metal, 10, Water, 20)]
    [InlineData(Metal, 10, Earth, 10, Metal, 20, Earth, 10)]
    [InlineData(Metal, 10, Metal, 7, Metal, 10, Metal, 7)]
    public void EnteringATileTradesEnergyByTheirRelation(Element.Elements peElement, int peEnergy, Element.Elements tileElement, int tileEnergy,
        Element.Elements peElementAfter, int peEnergyAfter, Element.Elements tileElementAfter, int tileEnergyAfter)
    {
        GameManager gm = Load();
        Element tile = TileAt(gm, 1, 0);
        tile.ChangeElement(tileElement);
        tile.energy = tileEnergy;
        gm.player.ChangeElement(peElement);
        gm.player.energy = peEnergy;

        Program.Press(KeyCode.D);

        Assert.Equal((peElementAfter, peEnergyAfter), (gm.player.selfElement, gm.player.energy));
        Assert.Equal((tileElementAfter, tileEnergyAfter), (tile.selfElement, tile.energy));
    }

    [Fact]
    public void TheScreenShowsTheTallyAndThePlayer()
    {
        GameManager gm = Load();
        foreach (Element t in gm.list)
        {
            // Each tile gets its element's index plus one, so the four tiles of each element sum
            // to 4, 8, 12, 16 and 20, or 60; the extra 15 makes 75, and ToWin is half, 37.5.
            t.energy = (int)t.selfElement + 1;
        }
        gm.list[0].energy += 15;
        gm.player.ChangeElement(Fire);
        gm.player.energy = 7;

        Engine.Frame(KeyCode.None);

        int[] sums = { 4, 8, 12, 16, 20 };
        sums[(int)gm.list[0].selfElement] += 15;
        Assert.Equal(("75", "37.5"), (gm.Total.text, gm.ToWin.text));
        Assert.Equal(sums.Select(s => s.ToString()), new[] { gm.Metal.text, gm.Wood.text, gm.Water.text, gm.Fire.text, gm.Earth.text });
        Assert.All(gm.list, t => Assert.Equal(t.energy.ToString(), t.ui.text));
        Assert.Equal(("Fire", "7", Color.red), (gm.player.peTitle.text, gm.player.peEnergy.text, gm.player.peSprite.color));
        Assert.False(gm.panel.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AnElementHoldingHalfTheTotalWinsOrLoses(bool players)
    {
        GameManager gm = Load();
        int mine = (int)gm.player.selfElement;
        Element.Elements most = (Element.Elements)(players ? mine : (mine + 1) % 5);
        foreach (Element t in gm.list)
        {
            t.energy = 0;
        }
        // The total is 20 and this element holds 10, exactly half; it is the player's element only
        // when players is true.
        Array.Find(gm.list, t => t.selfElement == most).energy = 10;
        Array.Find(gm.list, t => t.selfElement == (Element.Elements)((mine + 2) % 5)).energy = 5;
        Array.Find(gm.list, t => t.selfElement == (Element.Elements)((mine + (players ? 1 : 0)) % 5)).energy = 5;

        Engine.Frame(KeyCode.None);

        Assert.True(gm.panel.activeSelf);
        Assert.Equal((players, !players), (gm.winUI.gameObject.activeSelf, gm.loseUI.gameObject.activeSelf));
        Assert.Equal(most + " take over the world!", gm.description.text);
    }

    [Fact]
    public void RLoadsANewBoardWithThePanelClosed()
    {
        GameManager old = Load();
        // After a step off the origin every tile but the first is zeroed, so the first holds the
        // whole total and the panel opens.
        Program.Press(KeyCode.D);
        foreach (Element t in old.list.Skip(1))
        {
            t.energy = 0;
        }
        Engine.Frame(KeyCode.None);
        Assert.True(old.panel.activeSelf);

        // R reloads at the end of the first frame, and the press's second frame runs Start on the
        // rebuilt scene.
        Program.Press(KeyCode.R);

        GameManager gm = GameObject.Find(nameof(GameManager)).GetComponent<GameManager>();
        Assert.NotSame(old, gm);
        Assert.All(gm.list, t => Assert.Equal((10, "10"), (t.energy, t.ui.text)));
        Assert.Equal(("200", "100"), (gm.Total.text, gm.ToWin.text));
        Assert.False(gm.panel.activeSelf);
        Assert.Equal((new Vector3(0, 0), 10), (gm.player.transform.position, gm.player.energy));
    }

    [Fact]
    public void EscapeEndsTheStartBeforeTheNextKey()
    {
        TextWriter console = Console.Out;
        StringWriter screen = new StringWriter();
        // Main prints after loading and after d; Escape should set Engine.quit, so Main returns
        // before printing again or reading the last d.
        Console.SetIn(new StringReader("d\nEscape\nd\n"));
        Console.SetOut(screen);
        try
        {
            Program.Main();
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.True(Engine.quit);
        Assert.Equal(2, screen.ToString().Split('\n').Count(l => l.StartsWith("Total ")));
    }
}
