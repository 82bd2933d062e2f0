/*
 * Checks that opening a modal window through EventManager sets
 * ModalWindowsManager.isModalWindowActive and closing it clears the flag, while a parameterless
 * close subscriber runs exactly once even though Call passes the window.
 */
using UnityEngine;
using Xunit;

public class EventManagerTests
{
    [Fact]
    public void WindowEventsReachTheWindowCountAndParameterlessListeners()
    {
        Harness.NewDevice("events");
        new GameObject("ModalWindowsManager").AddComponent<ModalWindowsManager>();
        var window = new GameObject("Window");
        int closes = 0;
        EventManager.onModalWindowClose.Subscribe(() => closes++);

        EventManager.onModalWindowOpen.Call(window);
        Assert.True(ModalWindowsManager.isModalWindowActive);
        EventManager.onModalWindowClose.Call(window);

        Assert.False(ModalWindowsManager.isModalWindowActive);
        Assert.Equal(1, closes);
    }
}
