using System.Collections.Generic;

/// <summary>
/// Collected tokens. Collecting a token's Amount unlocks the board or character whose TokenID is
/// the token's ID.
/// </summary>
public class TokenManager
{
    private ConfigurationManager configurationManager;
    private CharacterManager characterManager;
    private BoardManager boardManager;

    public TokenManager()
    {
        this.tokens = new Dictionary<string, int>();
    }

    /// <summary>
    /// Tokens collected, by token ID.
    /// </summary>
    [JsonSerializable("tokens", JsonOption.Container, typeof(int))]
    private Dictionary<string, int> tokens { get; set; }

    /// <summary>
    /// The last token collected since the current run began, or null.
    /// </summary>
    public TokenDefinition TokenPickedUp { get; private set; }

    public void AddTokens(TokenDefinition token, int amount)
    {
        int count;
        this.tokens.TryGetValue(token.ID, out count);
        count += amount;
        this.tokens[token.ID] = count;
        this.TokenPickedUp = token;
        if (count < token.Amount)
        {
            return;
        }
        BoardDefinition board = FindTokenized(this.boardManager.Database.entities, token);
        if (board != null && this.boardManager.GetEntityFromDefinition(board) == null)
        {
            this.boardManager.Create(board);
        }
        CharacterDefinition character = FindTokenized(this.characterManager.Database.entities, token);
        if (character != null && this.characterManager.GetEntityFromDefinition(character) == null)
        {
            this.characterManager.Create(character);
        }
    }

    /// <summary>
    /// The token a run offers: the first of the configuration that is not unlocked yet, or null.
    /// </summary>
    public TokenDefinition RunToken { get; private set; }

    public void BeginRun(Game game)
    {
        this.TokenPickedUp = null;
        this.RunToken = this.configurationManager.Config.Tokens.Find(t => !IsTokenUnlocked(t));
    }

    /// <summary>
    /// Name of the board or character the token unlocks; empty when it unlocks none.
    /// </summary>
    public string GetTokenEntityName(TokenDefinition token)
    {
        BoardDefinition board = FindTokenized(this.boardManager.Database.entities, token);
        if (board != null)
        {
            return board.Name;
        }
        CharacterDefinition character = FindTokenized(this.characterManager.Database.entities, token);
        return character != null ? character.Name : string.Empty;
    }

    public void Initialize(ConfigurationManager configurationManager, CharacterManager characterManager, BoardManager boardManager)
    {
        this.configurationManager = configurationManager;
        this.characterManager = characterManager;
        this.boardManager = boardManager;
    }

    /// <summary>
    /// True once what the token unlocks is owned, or, for a token that unlocks nothing, once
    /// enough are collected. False for a null token.
    /// </summary>
    public bool IsTokenUnlocked(TokenDefinition token)
    {
        if (token == null)
        {
            return false;
        }
        BoardDefinition board = FindTokenized(this.boardManager.Database.entities, token);
        if (board != null)
        {
            return this.boardManager.GetEntityFromDefinition(board) != null;
        }
        CharacterDefinition character = FindTokenized(this.characterManager.Database.entities, token);
        if (character != null)
        {
            return this.characterManager.GetEntityFromDefinition(character) != null;
        }
        int count;
        this.tokens.TryGetValue(token.ID, out count);
        return count >= token.Amount;
    }

    private static T FindTokenized<T>(List<T> definitions, TokenDefinition token) where T : class, ITokenizable
    {
        for (int i = 0; i < definitions.Count; i++)
        {
            if (definitions[i].TokenID == token.ID)
            {
                return definitions[i];
            }
        }
        return null;
    }
}
