// Stand-in for Windows' UI Automation (UIAutomationClient and UIAutomationTypes), which this
// machine lacks: only the members that Form1 calls, working over this process's open windows.
// The desktop's children are Application.OpenForms, an element's name is its control's Text
// and its class name the control's Name. Reading the desktop opens the Zoom stand-in.
namespace System.Windows.Automation
{
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using ZoomCtrl.Stubs;

    public enum TreeScope
    {
        Children = 2,
        Descendants = 4,
    }

    public class AutomationProperty
    {
        internal readonly Func<Control, string> getValue;

        internal AutomationProperty(Func<Control, string> getValue)
        {
            this.getValue = getValue;
        }
    }

    public abstract class Condition
    {
        internal abstract bool Matches(Control control);
    }

    public class PropertyCondition : Condition
    {
        private readonly AutomationProperty property;
        private readonly object value;

        public PropertyCondition(AutomationProperty property, object value)
        {
            this.property = property;
            this.value = value;
        }

        internal override bool Matches(Control control)
        {
            return Equals(property.getValue(control), value);
        }
    }

    public class AutomationPattern
    {
    }

    public class InvokePattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern();
        private readonly IButtonControl button;

        internal InvokePattern(IButtonControl button)
        {
            this.button = button;
        }

        public void Invoke()
        {
            button.PerformClick();
        }
    }

    public class ElementNotAvailableException : InvalidOperationException
    {
    }

    public struct AutomationElementInformation
    {
        public string Name { get; internal set; }
        public string ClassName { get; internal set; }
    }

    public sealed class AutomationElement
    {
        public static readonly AutomationProperty NameProperty = new AutomationProperty(c => c.Text);
        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty(c => c.Name);

        // null stands for the desktop
        private readonly Control control;

        private AutomationElement(Control control)
        {
            this.control = control;
        }

        public static AutomationElement RootElement
        {
            get { return new AutomationElement(null); }
        }

        public AutomationElementInformation Current
        {
            get
            {
                var c = Available();
                return new AutomationElementInformation { Name = c.Text, ClassName = c.Name };
            }
        }

        public AutomationElement FindFirst(TreeScope scope, Condition condition)
        {
            foreach (var c in Children())
            {
                if (condition.Matches(c))
                {
                    return new AutomationElement(c);
                }
                var found = (scope == TreeScope.Descendants) ? new AutomationElement(c).FindFirst(scope, condition) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public object GetCurrentPattern(AutomationPattern pattern)
        {
            var button = Available() as IButtonControl;
            if (button == null)
            {
                throw new InvalidOperationException("the element is no button");
            }
            return new InvokePattern(button);
        }

        // Activates and focuses the window, then waits, bounded, until it has held the keyboard
        // focus for a while: the focus comes a few event loops after Activate, the window manager
        // may pass over a request or give the focus to a window that has just opened, and Mono
        // may take the window for the active one while the focus is elsewhere.
        public void SetFocus()
        {
            var form = Available().FindForm();
            for (int i = 0, nHeld = 0; i < 100 && nHeld < 5; i++)
            {
                bool bHeld = (Form.ActiveForm == form) && form.ContainsFocus;
                nHeld = bHeld ? nHeld + 1 : 0;
                if (!bHeld && i % 10 == 0)
                {
                    form.Activate();
                    form.Focus();
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private Control Available()
        {
            if (control == null || control.IsDisposed)
            {
                throw new ElementNotAvailableException();
            }
            return control;
        }

        private Control[] Children()
        {
            if (control != null)
            {
                return Available().Controls.Cast<Control>().ToArray();
            }
            ZoomMeeting.OpenOnce();
            return Application.OpenForms.Cast<Control>().ToArray();
        }
    }
}
