using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Credits and more games, controller input, tools, the table view and the small parts.
/// </summary>
public class ToolsAndPartsTests : GameTest
{
    /// <summary>
    /// Nothing in the game pushes the credits, so the test pushes them onto the overlay as a caller
    /// would; the view's own buttons drive it from there.
    /// </summary>
    static CreditsView ShowCredits(Game game)
    {
        CreditsView credits = game.GameMenu.OverlayViews.PushView<CreditsView>();
        credits.Show();
        HostScene.RunFrames(1);
        return credits;
    }

    static GameObject Build(string prefab)
    {
        EngineLoop.Reset();
        var instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
        HostScene.RunFrames(1);
        return instance;
    }

    // A new inactive object with the component, set up by the caller before its Awake.
    static T Inactive<T>(string name, Action<T> setUp) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setUp(component);
        go.SetActive(true);
        return component;
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        T child = new GameObject(name).AddComponent<T>();
        child.transform.parent = parent.transform;
        return child;
    }

    // A table's data: one section of thirty rows, after an empty one when emptyFirst, from the
    // virtual table's pool when there is one.
    class TableRows : MonoBehaviour, UITablePanel.ITableData
    {
        public UITablePanelVirtual pool;
        public bool emptyFirst;
        public UITablePanel.SectionInfo info;
        public List<UITableRow> made = new List<UITableRow>();

        public UITableRow CreateRowForIndexPath(UITablePanel.IndexPath path)
        {
            this.made.Add(this.pool != null ? this.pool.CreateOrGetCachedRow("row") : new GameObject("Row").AddComponent<UITableRow>());
            return this.made[this.made.Count - 1];
        }

        public UITableRow CreateRowForSectionHeader(int section) => null;
        public int GetNumberOfRows(int section) => this.emptyFirst && section == 0 ? 0 : 30;
        public int GetNumberOfSections() => this.emptyFirst ? 2 : 1;
        public UITablePanel.SectionInfo GetSectionInfo(int section) => this.info;
    }

    [Fact]
    public void CreditsScrollUpAndDownAndClose()
    {
        Game game = Start();
        CreditsView credits = ShowCredits(game);
        Func<float> offset = () => credits.messageContainer.transform.position.y - credits.scrollPanel.transform.position.y;

        string screen = HostScene.Screen();
        Assert.Contains("OverlayViews: CreditsView", screen);
        Assert.Contains("Message: Design, code, art, sound and music by the team. Thank you for playing!", screen);
        // The text starts its height below the panel's lower edge.
        Assert.Equal(-23f, offset(), 3);
        Assert.True(Press("ScrollDown"));
        Assert.True(Press("ScrollDown"));
        Assert.Equal(-22f, offset(), 3);
        Assert.True(Press("ScrollUp"));
        Assert.Equal(-22.5f, offset(), 3);
        Assert.True(Press("Close"));
        Assert.Contains("OverlayViews: -", HostScene.Screen());
        // The next visit starts over and stays until closed.
        ShowCredits(game);
        HostScene.RunFrames(5);
        Assert.Equal(-23f, offset(), 3);
        Assert.Contains("OverlayViews: CreditsView", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MoreGamesListsOpensLinksFlipsPicturesAndCloses()
    {
        Build("MoreGames/MoreGames");
        MoreGames games = MoreGames.Instance;
        Transform list = games.parent;
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Equal(new Vector2(-310, -335), ((RectTransform)games.transform).anchoredPosition);
        Assert.Equal(2, list.childCount);
        Assert.Equal("Skate Park", list.Find("Image0/Title").GetComponent<Text>().text);
        Assert.Equal("Waves all day long", list.Find("Image1/Des").GetComponent<Text>().text);
        Assert.True(games.moreGameObj.activeSelf && !games.quitGameObj.activeSelf);

        list.Find("Image1/Button").GetComponent<Button>().onClick.Invoke();
        // Banner "1" opens the game that specialIdx[1] names.
        games.bigSpriteObj[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { "https://example.com/surf", "https://example.com/park" }, Application.OpenedUrls);

        // The banners turn a page every 3 seconds, easing toward it; a drag ends on the nearest.
        Transform banners = games.moreGameObj.transform.Find("Banners");
        ScrollRect scroll = banners.GetComponent<ScrollRect>();
        Func<Transform, int, bool> dot = (b, i) => b.Find("Dots/dot" + i + "/dot").gameObject.activeSelf;
        HostScene.RunFrames(100);
        Assert.True(dot(banners, 1) && !dot(banners, 0));
        Assert.InRange(scroll.horizontalNormalizedPosition, 0.3f, 0.5f);
        banners.GetComponent<ShowPic>().OnBeginDrag(null);
        scroll.horizontalNormalizedPosition = 0.9f;
        banners.GetComponent<ShowPic>().OnEndDrag(null);
        Assert.True(dot(banners, 2) && !dot(banners, 1));

        // The quit panel's banners turn on a coroutine.
        games.OpenQuitGame();
        Assert.True(games.quitGameObj.activeSelf && !games.moreGameObj.activeSelf);
        HostScene.RunFrames(95);
        Assert.True(dot(games.quitGameObj.transform.Find("Banners"), 1));
        games.CloseMoreGames();
        Assert.False(games.gameObject.activeInHierarchy);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        games.OpenMoreGame();
        Assert.True(games.moreGameObj.activeInHierarchy && !games.quitGameObj.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);

        // The banners turn through as many pages as they have: four here, two on the quit panel.
        EngineLoop.Reset();
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MoreGames/MoreGames"));
        games = MoreGames.Instance;
        Transform grid = games.moreGameObj.transform.Find("Banners/Grid");
        ((GameObject)UnityEngine.Object.Instantiate(grid.GetChild(0).gameObject)).transform.parent = grid;
        HostScene.RunFrames(280);
        Assert.True(dot(games.moreGameObj.transform.Find("Banners"), 3));
        UnityEngine.Object.DestroyImmediate(games.quitGameObj.transform.Find("Banners/Grid").GetChild(2).gameObject);
        games.OpenQuitGame();
        HostScene.RunFrames(190);
        Assert.True(dot(games.quitGameObj.transform.Find("Banners"), 0));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// The typed command "pad INPUT", then a frame with the stick back in the middle.
    /// </summary>
    static void Pad(string input)
    {
        HostScene.Pad(input);
        HostScene.RunFrames(2);
    }

    [Fact]
    public void APadPluggedInAtTheStartMovesThroughTheMenuAndPressesTheSelection()
    {
        Game game = Start(0);
        HostScene.Pad(null);
        HostScene.RunFrames(30);
        Pad("Down");
        Assert.Contains("selected: ScoreBoard", HostScene.Screen());
        Pad("Up");
        Pad("Up");
        Assert.Contains("selected: Shop", HostScene.Screen());
        Pad("Action1");
        Assert.Contains("Title: Gear Box", HostScene.Screen());
        ShowCredits(game);
        Assert.Contains("ControllerHint: (A) Select", HostScene.Screen());

        // Without a pad the manager turns itself off and so does the hint.
        game = Start();
        Assert.False(ControllerInputManager.Instance.gameObject.activeSelf);
        ShowCredits(game);
        Assert.DoesNotContain("ControllerHint", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SimpleExampleFollowsItsPad()
    {
        Transform target = Build("Examples/SimpleExample").transform.Find("Cube");
        InputDevice device = InputManager.ActiveDevice;
        device.GetControl(InputControlType.ScrollWheel).UpdateWithValue(1);
        device.LeftTrigger.UpdateWithValue(0.5f);
        HostScene.Pad("Action2");
        HostScene.RunFrames(1);
        Assert.Equal(Color.red, target.GetComponent<Renderer>().material.color);
        for (int i = 0; i < 30; i++)
        {
            HostScene.Pad("Right");
            HostScene.RunFrames(1);
        }

        Assert.InRange(Math.Abs(Quaternion.Dot(target.rotation, Quaternion.AngleAxis(500, Vector3.down))), 0.9999f, 1f);
        Assert.Equal(Color.white, target.GetComponent<Renderer>().material.color);
        Assert.InRange(target.position.z, 24.9f, 25f);
        Assert.Equal(0.5f, device.LeftMotor);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ModuleEditorStateIsKeptInPlayerPrefs()
    {
        EngineLoop.Reset();
        PlayerPrefs.FilePath = this.prefsFile;
        var root = new ModuleNode { prefabFile = "root" };
        root.children.Add(new ModuleNode { prefabFile = "m1", parent = root });
        var layers = new List<ModuleLayer> { new ModuleLayer { selectedModule = root.children[0], scrollPosition = new Vector2(3, 4) }, new ModuleLayer() };
        layers[0].foldOuts["a"] = true;
        layers[0].foldOuts["b"] = false;
        Assert.Null(ModuleEditorClasses.Load(layers, root));
        ModuleEditorClasses.Save(layers, new WindowModuleState());

        // A new session reads the saved file; only unfolded paths are kept, and a layer with no
        // saved entry keeps its state.
        EngineLoop.Reset();
        var restored = new List<ModuleLayer> { new ModuleLayer(), new ModuleLayer(), new ModuleLayer { scrollPosition = new Vector2(7, 7) } };
        Assert.NotNull(ModuleEditorClasses.Load(restored, root));
        Assert.Same(root.children[0], restored[0].selectedModule);
        Assert.Equal(new Vector2(3, 4), restored[0].scrollPosition);
        Assert.Equal(new[] { "a" }, restored[0].foldOuts.Keys);
        Assert.Null(restored[1].selectedModule);
        Assert.Equal(new Vector2(7, 7), restored[2].scrollPosition);
    }

    [Fact]
    public void CharacterToolsPoseTheDatabasesCharacters()
    {
        var animations = Build("Tools/CharacterAnimationsTool").GetComponent<CharacterAnimationsTool>();
        List<CharacterDefinition> characters = animations.characterDatabase.entities;
        CharacterDefinition first = characters[0], last = characters[characters.Count - 1];
        GamePlayerSkin skin = last.SkinModel;
        Assert.Same(last, animations.CurrentCharacter);
        Assert.Same(last.Outfits[last.Outfits.Count - 1], animations.CurrentOutfit);
        Assert.Same(animations.skinner.pivot, skin.transform.parent);
        Assert.Equal(HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable, skin.gameObject.hideFlags);
        // Each board change reloads the game animations and resumes the animation.
        Assert.NotNull(skin.animationPlayer.GetAnimation("Run"));
        animations.CurrentBoard = animations.boardDatabase.entities[1];
        animations.ReloadSkin();
        Assert.NotNull(skin.animationPlayer.GetAnimation("Run"));
        Assert.Equal("MainMenuIdle", skin.animationPlayer.CurrentAnimation.name);
        HostScene.RunFrames(1);
        Assert.Equal(1, skin.boardPivot.childCount);
        // A skin that changes board class (as for a scooter) swaps its menu animations; the other
        // skins, sharing that set, keep theirs.
        skin.LoadAnimations("Scooter");
        skin.LoadAnimations("Skateboard");
        Assert.NotNull(skin.animationPlayer.GetAnimation("MainMenuIdle"));
        Assert.NotNull(first.SkinModel.animationPlayer.GetAnimation("MainMenuIdle"));

        var pose = Build("Tools/PoseCharactersTool").GetComponent<PoseCharactersTool>();
        characters = pose.characterDatabase.entities;
        (first, last) = (characters[0], characters[characters.Count - 1]);
        Assert.Same(first, pose.CurrentCharacter);
        pose.CurrentCharacter = last;
        Assert.True(!first.SkinModel.gameObject.activeSelf && first.SkinModel.transform.parent == null);
        Assert.Same(pose.skinner.pivot, last.SkinModel.transform.parent);
        Assert.Same(last.Outfits[last.Outfits.Count - 1], pose.CurrentOutfit);
        Assert.Equal("MainMenuIdle", last.SkinModel.animationPlayer.CurrentAnimation.name);
        Assert.NotNull(last.SkinModel.animationPlayer.GetAnimation("Run"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ProfilersReportAndTheDebugWrapperIsSilent()
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            var sections = new BasicProfiler("sections");
            for (int i = 0; i < 3; i++)
            {
                sections.Begin();
                Thread.Sleep(3);
                sections.End();
            }
            sections.Print(null);
            // Built without INCLUDE_DEBUG_COMMANDS, the wrapper drops everything.
            Debug.Log("hidden");
            Debug.LogError("hidden");
        }
        finally
        {
            Console.SetOut(console);
        }
        string log = output.ToString();
        Assert.Matches(@"(?m)^sections min : [\d.]+, max : [\d.]+, total : [\d.]+$", log);
        Assert.DoesNotContain("hidden", log);
    }

    [Fact]
    public void TablePanelScrollsFlingsAndRefreshes()
    {
        EngineLoop.Reset();
        TableRows rows = new GameObject("Rows").AddComponent<TableRows>();
        UITableRefreshRow refresh = Inactive<UITableRefreshRow>("Refresh", r =>
        {
            r.arrow = Child<UISprite>(r, "Arrow");
            r.indicator = Child<UISprite>(r, "Indicator");
            r.label = Child<UILabel>(r, "Label");
            r.size = new Vector2(10, 4);
        });
        UITablePanel table = Inactive<UITablePanel>("Table", t =>
        {
            t.size = new Vector2(10, 20);
            t.rowHeight = 2;
            t.dataProvider = rows.gameObject;
            t.refreshRow = refresh;
            t.sectionBackground = new GameObject("Background").AddComponent<UITableSection>();
            t.sectionBackground.titleLabel = Child<UILabel>(t.sectionBackground, "Title");
        });
        var events = new List<string>();
        table.Clicked += path => events.Add(path.ToString());
        table.DragRefresh += () => events.Add("refresh");
        table.Reload();
        HostScene.RunFrames(1);

        Transform inner = table.transform.Find("InnerPanel");
        Assert.Equal(31, inner.childCount);
        Assert.Equal((9f, -49f), (rows.made[0].transform.localPosition.y, rows.made[29].transform.localPosition.y));
        // A tap reports no row; a row reports its own path.
        table.OnPress(true);
        table.OnReleaseAtPos(Vector2.zero);
        rows.made[3].SendMessage("RowClicked", SendMessageOptions.RequireReceiver);
        Assert.Equal(new[] { "[-1,-1]", "[0,3]" }, events);

        // The list follows the finger once it has moved 40 units; let go, it flings on past the
        // end (40) and springs back to it.
        table.OnPress(true);
        table.OnDrag(new Vector2(0, 25));
        table.OnDrag(new Vector2(0, 25));
        HostScene.RunFrames(1);
        Assert.Equal(25f, inner.localPosition.y);
        table.OnReleaseAtPos(Vector2.zero);
        HostScene.RunFrames(1);
        Assert.True(inner.localPosition.y > 25f);
        HostScene.RunFrames(120);
        Assert.Equal(40f, inner.localPosition.y, 1);
        // Once it has come to rest, a tap is a click again.
        table.OnPress(true);
        table.OnReleaseAtPos(Vector2.zero);
        Assert.Equal(new[] { "[-1,-1]", "[0,3]", "[-1,-1]" }, events);

        // Pulled down from the top: pull, release to refresh, refreshing; meanwhile the list rests
        // pulled down by the refresh row's height.
        table.ScrollToTop(false);
        HostScene.RunFrames(1);
        table.OnPress(true);
        table.OnDrag(new Vector2(0, -41));
        table.OnDrag(new Vector2(0, 40));
        HostScene.RunFrames(1);
        Assert.Equal("Pull down to refresh...", refresh.label.text);
        table.OnDrag(new Vector2(0, -10));
        HostScene.RunFrames(1);
        Assert.Equal("Release to refresh...", refresh.label.text);
        table.OnReleaseAtPos(Vector2.zero);
        Assert.Equal("refresh", events[3]);
        Assert.True(refresh.label.text == "Refreshing..." && refresh.indicator.gameObject.activeSelf);
        HostScene.RunFrames(60);
        Assert.Equal(-4f, inner.localPosition.y, 1);
        table.Reload();
        Assert.Equal(UITableRefreshRow.VisualState.None, refresh.State);

        // A section with its info gets a copy of the background, which Start hid, shown and titled.
        rows.info = new UITablePanel.SectionInfo { title = "Friends" };
        table.Reload();
        HostScene.RunFrames(1);
        UITableSection section = inner.Find("Section0").GetComponent<UITableSection>();
        Assert.True(section.gameObject.activeInHierarchy && section.titleLabel.gameObject.activeSelf);
        Assert.Equal("Friends", section.titleLabel.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void VirtualTableBuildsOnlyTheRowsInViewFromItsPool()
    {
        EngineLoop.Reset();
        TableRows rows = new GameObject("Rows").AddComponent<TableRows>();
        UITableRow template = Child<UITableRow>(rows, "Template");
        template.cacheId = "row";
        rows.pool = Inactive<UITablePanelVirtual>("Table", t =>
        {
            t.size = new Vector2(10, 20);
            t.rowHeight = 2;
            t.dataProvider = rows.gameObject;
            t.rowPrefabs = new List<UITableRow> { template };
        });
        rows.pool.Reload();
        Assert.Equal(7, rows.pool.ActiveRows.Count);

        rows.pool.SetScroll(10f);
        rows.pool.SetScroll(40f);
        List<UITableRow> shown = rows.pool.ActiveRows;
        shown.Sort((a, b) => a.indexPath.row - b.indexPath.row);
        // Rows 15 to 26 fill the panel from its top edge (10) down, two rows to spare; the rows
        // that left the view were reused.
        Assert.Equal(12, shown.Count);
        Assert.Equal((15, 26), (shown[0].indexPath.row, shown[11].indexPath.row));
        Assert.Equal(9f, shown[0].transform.localPosition.y + 40f);
        Assert.Equal(12, rows.pool.GetTotalRowsInPool());
        Assert.False(template.gameObject.activeSelf);

        // An empty section is left out; the rows shown are asked for by the data's own section.
        rows.emptyFirst = true;
        rows.pool.Reload();
        Assert.Equal(7, rows.pool.ActiveRows.Count);
        Assert.All(rows.pool.ActiveRows, row => Assert.Equal(1, row.indexPath.section));
    }

    [Fact]
    public void MenuSoundsPlayOnThePooledSourcesAndReuseThem()
    {
        Start();
        // The pool is set up at the first sound; a press plays the click and the character's run.
        Assert.True(Press("Next"));
        Transform pool = GameObject.Find("_SoundManager").transform;
        Func<string> playing = () =>
        {
            string shown = "";
            for (int i = 0; i < pool.childCount; i++)
            {
                shown += pool.GetChild(i).GetComponent<AudioSource>().isPlaying ? i + " " : "";
            }
            return shown;
        };
        Assert.Equal("0 1 ", playing());
        Assert.True(Press("Prev"));
        Assert.Equal("0 1 2 3 ", playing());
        // The sounds last half a second; then their sources play the next ones.
        HostScene.RunFrames(20);
        Assert.True(Press("Next"));
        Assert.Equal("0 1 ", playing());
        Assert.Equal(16, pool.childCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AudioPoolGivesUpOnlySoundsThatMatterLess()
    {
        EngineLoop.Reset();
        AudioPool.InitializePool(2);
        var sound = new SoundDatabase.Sound { clip = Resources.Load<AudioClip>("Sounds/Blank"), priority = 1 };
        AudioSource first = sound.Play();
        HostScene.RunFrames(1);
        AudioSource second = sound.Play();

        // Both busy: a less important sound gets nothing, a more important one takes the last of
        // the least important, an equal one the sound furthest played.
        Assert.NotSame(first, second);
        Assert.Null(AudioPool.GetAudioSource(0));
        Assert.Same(second, AudioPool.GetAudioSource(2));
        Assert.Same(first, AudioPool.GetAudioSource(1));
        Assert.Null(AudioPool.GetAudioSource(0));
    }

    [Fact]
    public void TheMenuSceneFollowsDayAndNightAndItsSunTurns()
    {
        Game game = Start();
        GameObject sun = game.StartEnvironment.transform.Find("Sun").gameObject;
        GameObject lights = game.StartEnvironment.transform.Find("StreetLights").gameObject;
        GameSettings.GetSettings().AtlasMode = GameSettings.AtlasModeType.Night;
        game.LoadGameElementAtlasAccordingToTime();
        Assert.True(!sun.activeSelf && lights.activeSelf);
        GameSettings.GetSettings().AtlasMode = GameSettings.AtlasModeType.Day;
        game.LoadGameElementAtlasAccordingToTime();
        Assert.True(sun.activeSelf && !lights.activeSelf);

        // The sun turns 10 degrees a second and glows along its curve.
        float turned = sun.transform.localEulerAngles.z;
        HostScene.RunFrames(15);
        Assert.Equal(turned + 5f, sun.transform.localEulerAngles.z, 2);
        Assert.Equal(sun.GetComponent<BeachMenuSun>().GlowCurve.Evaluate(Time.time), sun.transform.localScale.x, 4);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MorphScreenSizeAndLandingDust()
    {
        // One morph target lifts vertex 1 by a unit; a ping-pong animation blends it in over a
        // second and out again.
        MeshFilter filter = Build("Examples/Morph").GetComponent<MeshFilter>();
        filter.GetComponent<MorphAnimationPlayer>().Play(0);
        foreach ((int frames, float lift) in new[] { (16, 0.5f), (15, 1f), (30, 0f) })
        {
            HostScene.RunFrames(frames);
            Assert.Equal(lift, filter.mesh.vertices[1].y, 3);
            Assert.Equal(Vector3.up, filter.mesh.vertices[2]);
        }

        var resize = new GameObject("Resize").AddComponent<ChangScreenSize>();
        resize.isHorizontal = true;
        resize.ScreenChange();
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
        resize.isHorizontal = false;
        resize.ScreenChange();
        Assert.Equal((1280, 720), (Screen.width, Screen.height));

        // The landing dust plays at every touch of its trigger.
        GameOverLandParticle landing = Inactive<GameOverLandParticle>("Landing", l => l.particles = Child<ParticleSystem>(l, "Dust"));
        Collider board = new GameObject("Board").AddComponent<BoxCollider>();
        landing.SendMessage("OnTriggerEnter", board, SendMessageOptions.RequireReceiver);
        landing.SendMessage("OnTriggerEnter", board, SendMessageOptions.RequireReceiver);
        Assert.Equal(2, landing.particles.playCount);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
