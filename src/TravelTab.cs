/*
 * Shows the travel map tab: it clones the director's TravelWorld under mapPivot, builds one dot
 * per character and per theme, and moves a marker along the map to the player's travel progress.
 * Progress events from the TravelManager set a badge and mark the map as changed while the main
 * menu is active. When the tab is shown, the dots are refreshed, and the marker either snaps to
 * the current progress or is animated on a Fiber from the last progress the player saw.
 * OnInitialize must run first, because it creates the lists that CreateMap fills and records the
 * starting progress values.
 */
using Fibers;
using Solaris.CoreUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TravelTab : MainMenuTab
{
    public Transform mapPivot;
    public Transform marker;
    public UIScrollableHorizontalPanelBase scrollPanel;
    public TravelDefaultTheme defaultTheme;

    public AnimationCurve nodeDotBounceCurve;
    public AnimationCurve moveMarkerCurve;

    private TravelTheme unlockedTheme;
    private TravelWorld travelWorld;
    private Game game;

    /// <summary>
    /// Runs the marker animation; only one runs at a time, because AnimateMarker terminates any
    /// earlier one before starting a new one.
    /// </summary>
    private Fiber fiber;
    private List<TravelThemeDot> themes;
    private bool showBadge;
    private List<TravelCharacterDot> characters;
    private List<Transform> dots;

    /// <summary>
    /// Last progress reported by the TravelManager, used to raise the badge only when the value
    /// actually changes.
    /// </summary>
    private int previousProgress;
    private int previousSeenProgress;      //animate the travel map if shown
    private bool wasChanged;

    /// <summary>
    /// Coroutine run by a Fiber that walks the marker one progress step at a time from
    /// sourceProgress to destProgress, bouncing each node it reaches.
    /// </summary>
    private System.Collections.IEnumerator AnimateMapMarker(int sourceProgress, int destProgress)
    {
        // The exit handler runs however the fiber ends, including Terminate, so the dots and the
        // marker always end up matching the current progress.
        yield return new Fiber.OnExit(() =>
        {
            UpdateDots();
        }
       );

        Vector3 source = new Vector3(0, 0, 0);
        Vector3 dest = new Vector3(0, 0, 0);

        TravelNodeDot destinationDot;
        // Scrolls the view to the destination first, so the whole walk happens inside the visible
        // area; the dots are then reset to the source state.
        UpdateDots(destProgress, out source, out dest, out destinationDot);
        marker.localPosition = source;
        ScrollToMarker();

        UpdateDots(sourceProgress, out source, out dest, out destinationDot);
        marker.localPosition = source;

        yield return FiberHelper.Wait(0.3f);

        float totalAnimateTime = 1.0f;

        // The one second is shared across the steps; for example, 3 steps give about 0.33 s per
        // step. AnimateMarker only starts this coroutine when the two values differ, so the
        // divisor is not zero there.
        float timeForEveryDot = totalAnimateTime / (destProgress - sourceProgress);

        for (int dotNo = sourceProgress; dotNo < destProgress; ++dotNo)
        {
            UpdateDots(dotNo, out source, out dest, out destinationDot);

            // Both ends of each step are shifted one unit toward negative z, so the marker moves
            // at a different depth from the dots.
            source.z -= 1.0f;
            dest.z -= 1.0f;

            yield return FiberAnimations.MoveLocalTransform(marker, source, dest, moveMarkerCurve, timeForEveryDot);

            if (destinationDot != null)
            {
                destinationDot.Animate(nodeDotBounceCurve);
            }
        }
    }

    private void AnimateMarker()
    {
        // No progress since the tab was last seen, so the marker is placed directly without
        // animation.
        if (previousSeenProgress == game.Director.UserSettings.Travel.Progress)
        {
            UpdateDots();
            ScrollToMarker();
        }
        else
        {
            int sourceProgress = previousSeenProgress;
            int destProgress = game.Director.UserSettings.Travel.Progress;

            // Recorded before the animation starts, so showing the tab again replays nothing even
            // if this animation was cut short.
            previousSeenProgress = game.Director.UserSettings.Travel.Progress;

            if (fiber != null)
            {
                // Terminating the old fiber triggers its exit handler, which snaps the dots to the
                // current progress before the new animation begins.
                fiber.Terminate();
                fiber = null;
            }

            fiber = new Fiber(AnimateMapMarker(sourceProgress, destProgress));
        }
    }

    protected override bool BadgeShouldBeShown()
    {
        return showBadge;
    }

    private void CelebrateUnlockedTheme()
    {
        if (unlockedTheme != null)
        {
            TravelThemeDot themeDot = GetThemeDotFromTheme(unlockedTheme);
            if (themeDot != null)
            {
                themeDot.StartCelebration();
            }

            this.unlockedTheme = null;
        }
    }

    /// <summary>
    /// Focuses the main-menu character, tells the characters tab to skip its own focusing on its
    /// next show so that focus is kept, and then switches to that tab by its name.
    /// </summary>
    private void CharacterBuyButtonClicked(TravelCharacterDot character)
    {
        CharacterDefinition characterDefinition = game.Director.characterDatabase.GetCharacterFromType(character.TravelCharacter.CharacterType);

        GameStateMainMenu mainMenu = game.GetGameState<GameStateMainMenu>(Game.State.MainMenu);
        mainMenu.FocusCharacter(characterDefinition);

        MainMenuView view = game.GameMenu.GetView<MainMenuView>();

        MainMenuCharactersTab charactersTab = view.tabs.GetTab<MainMenuCharactersTab>();
        charactersTab.DisableFocusCharacterOnNextTabShown();

        view.tabs.ShowTab("Characters");
    }

    private void CreateCharacterThemes(TravelCharacter character, TravelCharacterDot characterDot)
    {
        for (int i = 0; i < character.Themes.Count; ++i)
        {
            TravelTheme theme = character.Themes[i];

            // Automatic instance creation is turned off, and the dot instance is taken from the
            // instantiator so that it can be initialized here with the game and theme.
            Instantiator2 instantiator = theme.dot.GetComponent<Instantiator2>();

            instantiator.DisableAutomaticInstanceCreation = true;

            TravelThemeDot themeDot = instantiator.GetInstanceAs<TravelThemeDot>();
            themeDot.Initialize(game, theme);

            // Theme dots go into themes for lookups, into dots for their transforms, and into
            // their character's dot as well.
            this.themes.Add(themeDot);
            this.dots.Add(themeDot.transform);

            characterDot.AddThemeDot(themeDot);
        }
    }

    private void CreateMap()
    {
        // Works on a clone of the director's world, parented under mapPivot, so the shared
        // original is never altered.
        GameObject mapGameObject = (GameObject)UnityEngine.Object.Instantiate(game.Director.travelWorld.gameObject);

        travelWorld = mapGameObject.GetComponent<TravelWorld>();

        if (travelWorld.endSpline != null)
            travelWorld.endSpline.UpdateMesh();

        mapGameObject.transform.parent = mapPivot;
        mapGameObject.transform.localPosition = Vector3.zero;
        //instatiate characters
        for (int i = 0; i < travelWorld.Characters.Count; ++i)
        {
            TravelCharacter character = travelWorld.Characters[i];

            Instantiator2 instantiator = character.dot.GetComponent<Instantiator2>();
            instantiator.DisableAutomaticInstanceCreation = true;

            TravelCharacterDot characterDot = instantiator.GetInstanceAs<TravelCharacterDot>();
            characterDot.Initialize(game, character, CharacterBuyButtonClicked);

            dots.Add(characterDot.transform);
            characters.Add(characterDot);
            CreateCharacterThemes(character, characterDot);
        }

        Vector2 halfSize = travelWorld.bounds.size * 0.5f;

        // Converts the bounds rectangle's corners into mapPivot space and ignores depth.
        Vector3 min = mapPivot.InverseTransformPoint(travelWorld.bounds.transform.TransformPoint(new Vector3(-halfSize.x, -halfSize.y, 0.0f)));
        Vector3 max = mapPivot.InverseTransformPoint(travelWorld.bounds.transform.TransformPoint(new Vector3(+halfSize.x, +halfSize.y, 0.0f)));

        min.z = 0.0f;
        max.z = 0.0f;
        Vector3 size = max - min;

        // Moves the map so the bounds' lower-left corner sits at the pivot origin; for example,
        // min (-5,-2) and max (5,2) place the map at (5,2) and give a content size of 10 by 4.
        mapGameObject.transform.localPosition = -min;
        scrollPanel.SetTotalContentSize(size.x, size.y);
    }

    private TravelNodeDot GetLastNode()
    {
        // Falls back to the last node of the last character; this needs at least one character.
        return characters[characters.Count - 1].GetLastNode();
    }

    /// <summary>
    /// Linear search by reference; returns null when no dot was built for the theme.
    /// </summary>
    private TravelThemeDot GetThemeDotFromTheme(TravelTheme theme)
    {
        for (int i = 0; i < themes.Count; ++i)
        {
            if (themes[i].TravelTheme == theme)
                return themes[i];
        }

        return null;
    }

    private void HandleTravelOnProgress(TravelManager obj)
    {
        // Repeated events with the same progress do nothing, so the badge is only raised by real
        // progress.
        if (this.previousProgress != obj.Progress)
        {
            this.previousProgress = obj.Progress;

            this.MarkChanged(null);

            this.showBadge = true;
            this.UpdateBadge();
        }
    }

    protected override void MainMenuEnter()
    {
        game.Director.UserSettings.Travel.OnProgress += this.HandleTravelOnProgress;

        // Called once right away, so progress made while outside the main menu still raises the
        // badge.
        this.HandleTravelOnProgress(game.Director.UserSettings.Travel);
    }

    protected override void MainMenuExit()
    {
        game.Director.UserSettings.Travel.OnProgress -= this.HandleTravelOnProgress;
    }

    public void MarkChanged(TravelTheme unlockedTheme)
    {
        this.wasChanged = true;
        this.unlockedTheme = unlockedTheme;
    }

    protected override void OnInitialize(Game game)
    {
        this.game = game;

        transform.localPosition = new Vector3(0, 0, 0);
        this.mapPivot.parent = scrollPanel.ScrollRoot;
        this.mapPivot.localPosition = new Vector3(0, 0, -0.25f);

        this.defaultTheme.Initialize(game, ThemeManager.DefaultTheme);

        this.characters = new List<TravelCharacterDot>();
        this.themes = new List<TravelThemeDot>();
        this.dots = new List<Transform>();

        // Set before CreateMap, and the lists just above must exist too, because CreateMap adds
        // dots to them.
        this.wasChanged = true;

        CreateMap();

        this.showBadge = false;

        // Both progress values start at the current progress, so the first show neither animates
        // nor raises a badge.
        this.previousProgress = this.game.Director.UserSettings.Travel.Progress;
        this.previousSeenProgress = this.game.Director.UserSettings.Travel.Progress;
    }

    private void ScrollToMarker()
    {
        // Negates the marker position and adds half the panel width, which centres the marker
        // horizontally; for example, marker x 8 and panel width 4 give scroll x -6. Vertical
        // scroll stays at 0.
        Vector2 scrollTo = -marker.localPosition;
        scrollTo.x += scrollPanel.size.x * 0.5f;
        scrollTo.y = 0;

        scrollPanel.SetScroll(scrollTo);
    }

    private void TabHidden()
    {
        if (fiber != null)
        {
            fiber.Terminate();
        }
    }

    private void TabShown()
    {
        // UpdateMap refreshes every dot and then moves or animates the marker, before the badge is
        // cleared.
        UpdateMap();

        this.defaultTheme.UpdateUI();

        this.wasChanged = false;

        this.CelebrateUnlockedTheme();

        this.showBadge = false;
        this.UpdateBadge();
    }

    private void UpdateDots()
    {
        TravelNodeDot unused;
        marker.localPosition = UpdateDotsAndGetPosition(game.Director.UserSettings.Travel.Progress, out unused);
    }

    /// <summary>
    /// Calls progress + 1 first and progress second, so the dots keep the state for progress while
    /// the destination node and position come from the next step.
    /// </summary>
    private void UpdateDots(int progress, out Vector3 fromPosition, out Vector3 toPosition, out TravelNodeDot destinationNode)
    {
        toPosition = UpdateDotsAndGetPosition(progress + 1, out destinationNode);

        TravelNodeDot unused;
        fromPosition = UpdateDotsAndGetPosition(progress, out unused);
    }

    private Vector3 UpdateDotsAndGetPosition(int progress, out TravelNodeDot node)
    {
        node = null;

        int fromRank = 0;

        for (int i = 0; i < characters.Count; ++i)
        {
            TravelNodeDot updateNode;
            TravelCharacterDot characterDot = characters[i];
            // fromRank is passed by ref, so each character continues the rank count where the
            // previous one stopped; a node found by a later character replaces an earlier one.
            characterDot.UpdateDotUI(travelWorld, ref fromRank, progress, out updateNode);
            if (updateNode != null)
            {
                node = updateNode;
            }
        }

        if (node == null)
            node = GetLastNode();

        // Adds the map's offset inside mapPivot, so the result is in the same space as the
        // marker's local position.
        return node.transform.localPosition + travelWorld.transform.localPosition;
    }

    private void UpdateMap()
    {
        for (int i = 0; i < characters.Count; ++i)
        {
            characters[i].UpdateUI(travelWorld);
        }

        for (int i = 0; i < themes.Count; ++i)
        {
            themes[i].UpdateUI(travelWorld);
        }

        AnimateMarker();
    }
}
