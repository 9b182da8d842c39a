// The class Unity's Input System generates from the game's .inputactions asset (the asset is not in the
// repository): the action map and the actions that the code names ("Menu", "EndRound", "AllPlay"), with default
// keyboard bindings.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

public partial class @PlayerInput : IEnumerable<InputAction>
{
    public InputActionAsset asset { get; }
    public @PlayerInput()
    {
        // Builds the asset from inline JSON: one "Player" map with three button actions, each
        // bound to a single keyboard key (Escape to Menu, Space to EndRound, A to AllPlay), and no
        // control schemes.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""PlayerInput"",
    ""maps"": [
        {
            ""name"": ""Player"",
            ""id"": ""2816fd67-01de-49bb-97e9-d6c39644098c"",
            ""actions"": [
                { ""name"": ""Menu"", ""type"": ""Button"", ""id"": ""ad86daeb-29fd-459a-8e62-ecb1e77aad76"" },
                { ""name"": ""EndRound"", ""type"": ""Button"", ""id"": ""bbe4859a-40db-46fc-91db-870a2416f1a5"" },
                { ""name"": ""AllPlay"", ""type"": ""Button"", ""id"": ""d8bf4a43-851c-451c-bcd1-9452ce988632"" }
            ],
            ""bindings"": [
                { ""name"": """", ""id"": ""b9d277f1-0f00-4c29-a1d2-1d8839649176"", ""path"": ""<Keyboard>/escape"", ""action"": ""Menu"" },
                { ""name"": """", ""id"": ""ea29f842-5814-4780-bca6-f32d18308fd5"", ""path"": ""<Keyboard>/space"", ""action"": ""EndRound"" },
                { ""name"": """", ""id"": ""98ea6179-75a1-4fa9-a7c4-fb0e461e96e3"", ""path"": ""<Keyboard>/a"", ""action"": ""AllPlay"" }
            ]
        }
    ],
    ""controlSchemes"": []
}");
        // Player
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        // With throwIfNotFound, a renamed map or action fails here in the constructor instead of
        // yielding null later. Only EndRound is cached in a field; the other two actions are
        // reached through asset or by enumeration.
        m_Player_EndRound = m_Player.FindAction("EndRound", throwIfNotFound: true);
    }

    /// <summary>
    /// Yields every action in the asset's maps, so callers can foreach over the wrapper directly.
    /// </summary>
    public IEnumerator<InputAction> GetEnumerator()
    {
        return asset.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Enables all maps of the asset together; actions raise their callbacks only while enabled.
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    // Player
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_EndRound;
    /// <summary>
    /// Holds only a reference to the wrapper, so making one costs a small struct copy.
    /// </summary>
    public struct PlayerActions
    {
        private @PlayerInput m_Wrapper;
        public PlayerActions(@PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction @EndRound => m_Wrapper.m_Player_EndRound;
    }
    /// <summary>
    /// Each read builds a new struct, but its EndRound always returns the same cached action.
    /// </summary>
    public PlayerActions @Player => new PlayerActions(this);
}
