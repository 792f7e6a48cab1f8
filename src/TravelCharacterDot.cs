using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's stop on the travel map, with the route steps of its rank span: one node dot per
/// step, the first at the character's own dot, laid out by rank between the character, its theme
/// dots and the next character.
/// </summary>
public class TravelCharacterDot : MonoBehaviour
{
    public UILabel nameLabel;
    public GameObject lockedPivot;
    public GameObject unlockedPivot;
    public GameObject ownedPivot;
    public GameObject buyButton;

    private Game game;
    private Action<TravelCharacterDot> buyClicked;
    private TravelWorld world;
    private List<TravelNodeDot> nodes = new List<TravelNodeDot>();
    private List<TravelThemeDot> themeDots = new List<TravelThemeDot>();

    public TravelCharacter TravelCharacter { get; private set; }

    /// <summary>
    /// The dot must sit inside the map's TravelWorld; the node dots become children of that world.
    /// </summary>
    public void Initialize(Game game, TravelCharacter travelCharacter, Action<TravelCharacterDot> buyClicked)
    {
        this.game = game;
        this.buyClicked = buyClicked;
        TravelCharacter = travelCharacter;
        world = GetComponentInParent<TravelWorld>();
        nameLabel.text = game.Director.characterDatabase.GetCharacterFromType(travelCharacter.CharacterType).Name;

        // As in TravelWorld: the span's ranks less the theme stops and the character's own node.
        int steps = travelCharacter.EndRank - travelCharacter.StartRank - travelCharacter.Themes.Count - 1;
        for (int i = 0; i < steps; i++)
        {
            GameObject node = (GameObject)Instantiate(world.ThemeNodeDotPrefab);
            node.transform.parent = world.transform;
            node.transform.localRotation = Quaternion.identity;
            node.transform.localScale = Vector3.one;
            NGUITools.SetLayer(node, gameObject.layer);
            nodes.Add(node.GetComponent<TravelNodeDot>());
        }
        LayoutNodes();
    }

    public void AddThemeDot(TravelThemeDot themeDot)
    {
        themeDots.Add(themeDot);
        LayoutNodes();
    }

    public TravelNodeDot GetLastNode()
    {
        return nodes[nodes.Count - 1];
    }

    public void UpdateUI(TravelWorld travelWorld)
    {
        bool unlocked = travelWorld.IsCharacterUnlocked(game.Director.UserSettings.Travel, TravelCharacter);
        CharacterDefinition definition = game.Director.characterDatabase.GetCharacterFromType(TravelCharacter.CharacterType);
        bool owned = game.Director.UserSettings.Characters.GetEntityFromDefinition(definition) != null;
        lockedPivot.SetActive(!unlocked);
        unlockedPivot.SetActive(unlocked);
        ownedPivot.SetActive(owned);
        buyButton.SetActive(unlocked && !owned);
    }

    /// <summary>
    /// Marks the steps up to progress as reached; fromRank is the route step of this character's
    /// first node and moves on past its last. node is the dot at progress, or null.
    /// </summary>
    public void UpdateDotUI(TravelWorld travelWorld, ref int fromRank, int progress, out TravelNodeDot node)
    {
        node = null;
        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i].SetReached(fromRank + i <= progress);
            if (fromRank + i == progress)
            {
                node = nodes[i];
            }
        }
        fromRank += nodes.Count;
    }

    private void BuyButtonClicked(UIEvent e)
    {
        buyClicked(this);
    }

    private void LayoutNodes()
    {
        List<int> anchorRanks = new List<int>();
        List<Vector3> anchorPoints = new List<Vector3>();
        anchorRanks.Add(TravelCharacter.StartRank);
        anchorPoints.Add(transform.position);
        for (int i = 0; i < themeDots.Count; i++)
        {
            anchorRanks.Add(themeDots[i].TravelTheme.Rank);
            anchorPoints.Add(themeDots[i].transform.position);
        }
        int index = world.Characters.IndexOf(TravelCharacter);
        anchorRanks.Add(TravelCharacter.EndRank);
        anchorPoints.Add(index + 1 < world.Characters.Count ? world.Characters[index + 1].dot.position
                         : world.endSpline != null ? world.endSpline.transform.position : transform.position);

        int rank = TravelCharacter.StartRank;
        for (int i = 0; i < nodes.Count; i++, rank++)
        {
            while (IsThemeRank(rank))
            {
                rank++;
            }
            int a = 0;
            while (a < anchorRanks.Count - 2 && rank > anchorRanks[a + 1])
            {
                a++;
            }
            float t = Mathf.Clamp01((float)(rank - anchorRanks[a]) / Mathf.Max(1, anchorRanks[a + 1] - anchorRanks[a]));
            nodes[i].transform.localPosition = world.transform.InverseTransformPoint(Vector3.Lerp(anchorPoints[a], anchorPoints[a + 1], t));
        }
    }

    private bool IsThemeRank(int rank)
    {
        for (int i = 0; i < TravelCharacter.Themes.Count; i++)
        {
            if (TravelCharacter.Themes[i].Rank == rank)
            {
                return true;
            }
        }
        return false;
    }
}
