/*
 * OnInitialize gives the board a row template and the callbacks it uses: a user's score in the
 * active tournament, whether a user is the cached local player, the tournament end time, and the
 * prize for a placement. UpdateUI chooses between the board and the login prompt. When signed in,
 * it hands the friends plus the local player to UpdateList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu's score board: the friends' tournament while signed in (the player and the friends
/// by score, placement prizes, the next player to beat, the end timer), else a login prompt.
/// </summary>
public class MainMenuScoreBoardTab : MainMenuTab
{
    public MainMenuScoreBoardYes scoreBoard;
    public GameObject loggedOutPivot;
    public GameObject itemPrefab;

    private Game game;

    protected override void OnInitialize(Game game)
    {
        this.game = game;
        // The board receives a clone of the prefab, parented under this tab, as its row template.
        GameObject template = (GameObject)Instantiate(itemPrefab);
        template.transform.parent = transform;
        scoreBoard.Initialize(game, template);
        scoreBoard.GetScoreFunction = user => game.Director.TournamentManager.ActiveTournament.Scores.Find(s => s.UserId == user.CloudId);
        scoreBoard.IsLocalUser = user => user.CloudId == game.Director.CloudClient.CachedMe.CloudId;
        scoreBoard.EndTimerFunction = () => game.Director.TournamentManager.ActiveTournament.UtcEndTime;
        scoreBoard.GetPlacementFunction = placement =>
        {
            List<CompetitionPlacementPrize> prizes = game.Director.ConfigurationManager.Config.TournamentPlacementPrizes;
            // Placement indexes the configured prize list directly, so placement 0 is the first
            // entry; a placement past the end yields null, meaning no prize.
            return placement < prizes.Count ? prizes[placement] : null;
        };
    }

    public void LoginClicked()
    {
        // Skipping the run while a login is already in progress keeps two login routines from
        // overlapping.
        if (!game.Director.FacebookClient.LoginInProgress)
        {
            FiberCtrl.Pool.Run(LoginCr());
        }
    }

    private IEnumerator LoginCr()
    {
        yield return FacebookUtils.EnsureLoggedInAndUserRegistered(game, game.Director.FacebookClient, game.Director.CloudClient);
        // This runs once the login routine ends, whatever its outcome, so the tab reflects the
        // resulting session.
        UpdateUI();
    }

    /// <summary>
    /// TabGroup calls this by name through SendMessage each time the page comes into view.
    /// </summary>
    private void TabShown()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        CloudClient cloudClient = game.Director.CloudClient;
        bool loggedIn = game.Director.FacebookClient.IsSessionValid && cloudClient.HasValidUser;
        scoreBoard.gameObject.SetActive(loggedIn);
        loggedOutPivot.SetActive(!loggedIn);
        if (loggedIn)
        {
            // The cached friends list is copied, so adding the local player leaves the cached list
            // unchanged.
            List<CloudUser> users = new List<CloudUser>(cloudClient.CachedFriends);
            users.Add(cloudClient.CachedMe);
            scoreBoard.UpdateList(users);
        }
    }
}
