// Stand-in for the game's UI and HUD, written from the mod's calls: components keep their children,
// values and display state and run their handlers on a player's input, but nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mafi.Localization;
using Mafi.Unity;
using Mafi.Unity.Audio;
using Mafi.Unity.UiToolkit;
using Mafi.Unity.UiToolkit.Component;

namespace Mafi.Localization {
    public struct LocStrFormatted {
        public readonly string Value;

        public LocStrFormatted(string value) {
            Value = value;
        }
    }

    public static class LocExtensions {
        public static LocStrFormatted AsLoc(this string text) {
            return new LocStrFormatted(text);
        }
    }
}

namespace Mafi.Unity {
    public sealed class AssetsDb { }
}

namespace Mafi.Unity.Audio {
    public sealed class AudioDb { }
}

namespace Mafi.Unity.UiToolkit.Component {
    public struct Px {
        public Px(int value) { }
    }

    public enum DisplayState { Active, Hidden }

    public class UiComponent {
        internal readonly List<UiComponent> m_children = new List<UiComponent>();

        public DisplayState State { get; private set; }
        public IEnumerable<UiComponent> AllChildren { get { return m_children; } }
        public int ChildrenCount { get { return m_children.Count; } }

        public void Add(UiComponent child) {
            m_children.Add(child);
        }

        public void SetState(DisplayState state) {
            State = state;
        }

        // Sizes are for the renderer, which this stand-in has not.
        public void Width(Px width) { }
        public void Height(Px height) { }
        public void FlexGrow(float grow) { }
        public void Padding(Px padding) { }
    }
}

namespace Mafi.Unity.UiToolkit {
    /// <summary>
    /// The screen: open windows are its children.
    /// </summary>
    public class UiRoot : UiComponent {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UiRoot(AssetsDb assetsDb, AudioDb audioDb) { }
    }
}

namespace Mafi.Unity.UiToolkit.Library {
    public class Row : UiComponent {
        public Row(Px gap) { }
    }

    public class Column : UiComponent {
        public Column(Px gap) { }
    }

    public class Label : UiComponent {
        public readonly string Text;

        public Label(LocStrFormatted text) {
            Text = text.Value;
        }
    }

    public class ButtonIcon : UiComponent {
        private readonly Action m_onClick;

        public ButtonIcon(string iconPath, Action onClick) {
            m_onClick = onClick;
        }

        public void IconSize(Px size) { }

        /// <summary>
        /// A player's click.
        /// </summary>
        public void Click() {
            m_onClick();
        }
    }

    public class Toggle : UiComponent {
        private Action<bool> m_onValueChanged;

        public bool IsOn { get; private set; }

        public Toggle(bool enabled) { }

        public void Value(bool isOn) {
            IsOn = isOn;
        }

        public void OnValueChanged(Action<bool> handler) {
            m_onValueChanged = handler;
        }

        /// <summary>
        /// A player's click: flips the toggle and runs its handler.
        /// </summary>
        public void Click() {
            IsOn = !IsOn;
            m_onValueChanged?.Invoke(IsOn);
        }
    }

    public class SliderWithIncrements : UiComponent {
        private int m_min = int.MinValue;
        private int m_max = int.MaxValue;
        private Action<int> m_onValueChanged;

        public int CurrentValue { get; private set; }

        public void Range(int min, int max, bool showLabels) {
            m_min = min;
            m_max = max;
        }

        /// <summary>
        /// Keeps the value within the range; a player's change notifies, which runs the handler.
        /// </summary>
        public void Value(int value, bool notify) {
            CurrentValue = Math.Max(m_min, Math.Min(m_max, value));
            if (notify) m_onValueChanged?.Invoke(CurrentValue);
        }

        public void OnValueChanged(Action<int> handler) {
            m_onValueChanged = handler;
        }
    }
}

namespace Mafi.Unity.Ui {
    public sealed class UiContext { }
}

namespace Mafi.Unity.Ui.Library {
    public class Window : UiComponent {
        private UiRoot m_root;

        public readonly string Title;
        public bool IsOpen { get { return m_root != null; } }

        public Window(LocStrFormatted title, bool modal) {
            Title = title.Value;
        }

        public void WindowSize(Px width, Px height) { }
        public void MakeMovable() { }

        public void AddBodySingle(UiComponent body) {
            Add(body);
        }

        public void Open(UiRoot root) {
            root.Add(this);
            m_root = root;
        }

        public void Close() {
            m_root?.m_children.Remove(this);
            m_root = null;
        }
    }
}

namespace Mafi.Unity.Ui.Hud {
    public class NotificationsHud : UiComponent { }

    public class StatusBarHud : UiComponent { }

    public sealed class PinnedProductsHudManager { }

    public sealed class CurrentResearchDisplayHud { }

    public class CalendarControlsHud : UiComponent {
        public CalendarControlsHud(params UiComponent[] children) {
            m_children.AddRange(children);
        }
    }

    /// <summary>
    /// Lays out the HUD: the calendar controls, the top bar and the notification buttons.
    /// </summary>
    public class HudController {
        private readonly CalendarControlsHud m_calendarControls;
        private readonly StatusBarHud m_topBarContainer;
        private readonly NotificationsHud m_notificationsButtons;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HudController(UiContext context, NotificationsHud notificationsHud,
            PinnedProductsHudManager pinnedProducts, NewInstanceOf<StatusBarHud> statusBar,
            NewInstanceOf<CurrentResearchDisplayHud> researchDisplay,
            NewInstanceOf<CalendarControlsHud> calendarControls) {
            m_calendarControls = calendarControls.Instance;
            m_topBarContainer = statusBar.Instance;
            m_notificationsButtons = notificationsHud;
        }
    }
}
