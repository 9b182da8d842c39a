using System.Collections.Generic;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the rest rests on: the event bus, the seed code, the string ids and a script's life on the frame loop.</summary>
public class CoreTests : GameTest
{
    [Fact]
    public void EventManager_AddsOnce_DispatchesOnExactType_RemovesAndClears()
    {
        var got = new List<string>();
        System.Action<RoundEnd> onRoundEnd = e => got.Add("end");
        System.Action<GameEvent> onBase = e => got.Add("base");
        EventManager.AddListener(onRoundEnd);
        // Adding the same delegate twice still gives one call per broadcast, as the single "end"
        // below shows.
        EventManager.AddListener(onRoundEnd);
        // A GameEvent listener is not reached by a RoundEnd broadcast, because dispatch goes by
        // the exact event type and not by its base.
        EventManager.AddListener(onBase);

        EventManager.Broadcast(Events.RoundEnd);
        Assert.Equal(new[] { "end" }, got);

        EventManager.RemoveListener(onRoundEnd);
        EventManager.Broadcast(Events.RoundEnd);
        Assert.Single(got);

        EventManager.AddListener(onRoundEnd);
        // Clear drops every listener, the base one too, so neither broadcast after it adds to the
        // list.
        EventManager.Clear();
        EventManager.Broadcast(Events.RoundEnd);
        EventManager.Broadcast(new GameEvent());
        Assert.Single(got);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(123456789)]
    [InlineData(-42)]
    [InlineData(int.MaxValue)]
    public void IntObfuscator_DecodesWhatItEncodes(int seed)
    {
        string code = IntObfuscator.Encode(seed);
        Assert.Equal(8, code.Length);
        Assert.Equal(seed, IntObfuscator.Decode(code));
        // The last six characters alone decode to the same seed.
        Assert.Equal(seed, IntObfuscator.Decode(code.Substring(2)));
    }

    [Fact]
    public void IntObfuscator_RefusesAForeignCharacter()
    {
        Assert.Throws<System.ArgumentException>(() => IntObfuscator.Decode("AB-12345"));
    }

    [Fact]
    public void StringIdMapper_GivesOneIdPerString()
    {
        int a = StringIdMapper.GetId("core-test-a");
        int b = StringIdMapper.GetId("core-test-b");
        // New strings get ids one after another, so b is a + 1 as long as nothing else is mapped
        // in between.
        Assert.Equal(a + 1, b);
        Assert.Equal(a, StringIdMapper.GetId("core-test-a"));
        Assert.Equal("core-test-b", StringIdMapper.GetString(b));
    }

    [Fact]
    public void Notification_StartsUpdatesFadesInACoroutineAndDestroysItself()
    {
        var go = new GameObject("Notification", typeof(CanvasGroup));
        var note = go.AddComponent<GE_Notification>();
        note.Text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        note.BG = new GameObject("BG").AddComponent<Image>();
        note.SetData("saved", Color.red);
        Assert.Equal("saved", note.Text.text);

        Seconds(4f);
        float alpha = go.GetComponent<CanvasGroup>().alpha;
        // Four seconds in, the notification is part way through its fade.
        Assert.InRange(alpha, 0.3f, 0.8f);

        Seconds(4f);
        // Unity's equality makes a destroyed object compare equal to null.
        Assert.True(go == null);
    }
}
