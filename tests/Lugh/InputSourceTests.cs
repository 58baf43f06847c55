/*
 * Checks the two gamepad input sources that turn raw inputs into named actions. The legacy source
 * is driven through UnityEngine.Input setters and EngineHost frames, with a probe component
 * sampling its button queries every frame. The Rewired source reads whichever registered player
 * its playerId picks.
 */
using System.Linq;
using RaltaRix.Lugh;
using Rewired;
using UnityEngine;
using Xunit;

public class InputSourceTests : LughTest
{
    [Fact]
    public void TheLegacySourceReadsMappedInputsAndAnalogButtons()
    {
        var source = new GameObject("Input").AddComponent<LughLegacyInputSource>();
        source.actionMappings.Add(new ActionMapping { input = "Jump", action = "Submit" });
        source.actionMappings.Add(new ActionMapping { input = "Stick", action = "Horizontal" });
        // The Trigger axis past +0.5 presses Fire and past -0.5 presses Back, so one analog input
        // feeds two buttons.
        source.analogButtons.Add(new AnalogInputMapping { input = "Trigger", threshold = 0.5f, positiveAction = "Fire", negativeAction = "Back" });
        var read = "";
        // Each frame the probe rebuilds read as action:letters, with D for down, H for held and U
        // for up, so one string captures all three queries for every action.
        source.gameObject.AddComponent<Probe>().onUpdate = () => read = string.Join(" ",
            new[] { "Submit", "Cancel", "Fire", "Back" }.Select(a => $"{a}:{(source.GetGamepadButtonDown(a) ? "D" : "")}{(source.GetGamepadButton(a) ? "H" : "")}{(source.GetGamepadButtonUp(a) ? "U" : "")}"));
        EngineHost.Frame();

        Input.SetButton("Jump", true);
        Input.SetButton("Submit", true);
        Input.SetAxis("Horizontal", 0.3f);
        Input.SetAxis("Stick", -0.8f);
        Input.SetAxis("Trigger", 0.9f);
        EngineHost.Frame();
        Assert.Equal("Submit:DH Cancel: Fire:DH Back:", read);
        // Horizontal reports the mapped Stick value -0.8, not the 0.3 written to Horizontal
        // directly.
        Assert.Equal(-0.8f, source.GetGamepadAxisRaw("Horizontal"));

        // The raw Submit button stays pressed, yet Submit reports U below, so the mapped Jump
        // input decides the action's state.
        Input.SetButton("Jump", false);
        Input.SetAxis("Trigger", -0.9f);
        EngineHost.Frame();
        Assert.Equal("Submit:U Cancel: Fire:U Back:DH", read);
        // One frame later the down and up edges have cleared and only Back is still held.
        EngineHost.Frame();
        Assert.Equal("Submit: Cancel: Fire: Back:H", read);
    }

    [Fact]
    public void TheRewiredSourceReadsItsPlayer()
    {
        // The player list is emptied first so the new player is the only one registered.
        ReInput.players.Players.Clear();
        var player = new Player();
        ReInput.players.Players.Add(player);
        var source = new GameObject("Input").AddComponent<LughRewiredInputSource>();
        source.actionMappings.Add(new ActionMapping { input = "A", action = "Submit" });

        player.SetButton("A", true);
        player.SetAxis("Horizontal", 0.5f);
        EngineHost.Frame();
        // The mapped A input drives Submit, while Horizontal passes through without a mapping.
        Assert.True(source.GetGamepadButtonDown("Submit"));
        Assert.True(source.GetGamepadButton("Submit"));
        Assert.Equal(0.5f, source.GetGamepadAxisRaw("Horizontal"));
        player.SetButton("A", false);
        EngineHost.Frame();
        Assert.True(source.GetGamepadButtonUp("Submit"));

        // Only one player was registered, so playerId 1 finds no input: no button edge and a zero
        // axis, even though Submit is pressed on the registered player.
        source.playerId = 1;
        player.SetButton("Submit", true);
        EngineHost.Frame();
        Assert.False(source.GetGamepadButtonDown("Submit"));
        Assert.Equal(0f, source.GetGamepadAxisRaw("Horizontal"));
    }
}
