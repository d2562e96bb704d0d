// Stand-in for the Android host around the app (the system that shows the activity, its dialogs
// and the back button), for the launcher and the tests alike: starts the platform on a private
// folder, shows the current page through the console renderer, takes input lines as typed,
// answers alerts and action sheets, and runs the UI loop until the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs
{
    /// <summary>
    /// An alert or action sheet the app showed, with the answer it got.
    /// </summary>
    public sealed class ShownAlert
    {
        internal ShownAlert(string title, string message, IEnumerable<string> buttons)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(button => button != null).ToList();
        }

        public string Title { get; }

        public string Message { get; }

        /// <summary>
        /// The answers offered, in the order shown (an action sheet's destruction and cancel come
        /// last).
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// The button chosen; null while unanswered or when dismissed with back.
        /// </summary>
        public string Answer { get; internal set; }

        public override string ToString() => $"{Title}: {Message} [{string.Join(", ", Buttons)}]";
    }

    /// <summary>
    /// A line or an action that does not fit the screen.
    /// </summary>
    public sealed class InputException : InvalidOperationException
    {
        internal InputException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The stand-in device. Call <see cref="Start"/> first, on the thread that then drives the
    /// app; every other member runs the app's work on that thread.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// How long the app may stay busy without posting work before it counts as idle (covers
        /// the app's short delays).
        /// </summary>
        private static readonly TimeSpan QuietTime = TimeSpan.FromMilliseconds(800);
        private static readonly object Subscriber = new object();
        private static readonly ConsoleRenderer Renderer = new ConsoleRenderer();
        private static readonly List<ShownAlert> ShownAlerts = new List<ShownAlert>();
        private static readonly Queue<(ShownAlert Alert, Action<int> Resolve)> PendingAlerts = new Queue<(ShownAlert, Action<int>)>();
        private static readonly Queue<string> QueuedAnswers = new Queue<string>();
        private static readonly HashSet<Page> EnabledPages = new HashSet<Page>();
        private static readonly HashSet<ScrollView> ScrollViews = new HashSet<ScrollView>();
        private static List<Page> _shownPages = new List<Page>();
        private static bool _servicesRegistered;
        private static FormsApplicationActivity _activity;

        internal static UiLoop Loop { get; private set; }

        /// <summary>
        /// Where the console renderer prints (also the opened addresses and the log).
        /// </summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// The app's private files folder (Environment.SpecialFolder.Personal).
        /// </summary>
        public static string PrivateFolder { get; private set; }

        /// <summary>
        /// True once the app has been put to sleep by quit (or back on its first page).
        /// </summary>
        public static bool Ended { get; private set; }

        /// <summary>
        /// Every alert and action sheet shown since <see cref="Start"/>, oldest first.
        /// </summary>
        public static IReadOnlyList<ShownAlert> Alerts => ShownAlerts;

        /// <summary>
        /// The page on screen: the innermost current page of the top modal page, else of the
        /// main page.
        /// </summary>
        public static Page Page
        {
            get
            {
                var pages = VisiblePages();
                return pages.Count > 0 ? pages[pages.Count - 1] : null;
            }
        }

        /// <summary>
        /// Starts the stand-in platform with <paramref name="privateFolder"/> (created if missing)
        /// as the app's private folder: HOME and XDG_DOCUMENTS_DIR point there, so
        /// Environment.SpecialFolder.Personal does. Forgets the previous app and alerts.
        /// </summary>
        public static void Start(string privateFolder)
        {
            PrivateFolder = Path.GetFullPath(privateFolder);
            Directory.CreateDirectory(PrivateFolder);
            Environment.SetEnvironmentVariable("HOME", PrivateFolder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", PrivateFolder);

            Application.ClearCurrent();
            ShownAlerts.Clear();
            PendingAlerts.Clear();
            QueuedAnswers.Clear();
            EnabledPages.Clear();
            ScrollViews.Clear();
            _shownPages = new List<Page>();
            _activity = null;
            Ended = false;
            Loop = new UiLoop();
            InitForms();
        }

        /// <summary>
        /// What Forms.Init does on Android: platform services on the UI loop, the system
        /// resources, the properties store, and the dialogs.
        /// </summary>
        internal static void InitForms()
        {
            if (Loop == null)
            {
                Loop = new UiLoop();
            }
            if (PrivateFolder == null)
            {
                PrivateFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            Enter();
            Device.PlatformServices = new ConsolePlatformServices(Loop);
            Device.Info = new ConsoleDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            if (!_servicesRegistered)
            {
                _servicesRegistered = true;
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
                MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, arguments) => ShowAlert(arguments));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, arguments) => ShowActionSheet(arguments));
            }
        }

        /// <summary>
        /// What LoadApplication does on Android: the app's pages are shown from now on.
        /// </summary>
        internal static void Load(Application application, FormsApplicationActivity activity)
        {
            Enter();
            _activity = activity;
            SetCurrentApplication(application);
            Sync();
        }

        /// <summary>
        /// Shows <paramref name="page"/> as the main page (of a plain Application when the app
        /// has none) and runs until idle.
        /// </summary>
        public static void Show(Page page)
        {
            Enter();
            if (Application.Current == null)
            {
                SetCurrentApplication(new Application());
            }
            Application.Current.MainPage = page;
            RunUntilIdle();
        }

        /// <summary>
        /// Makes <paramref name="application"/> the current one. As on Android, where a new main
        /// page gets the window and the modal pages of the old one go with it, its modal pages are
        /// closed whenever its main page changes.
        /// </summary>
        private static void SetCurrentApplication(Application application)
        {
            application.PropertyChanged += (sender, e) =>
            {
                var navigation = application.MainPage?.Navigation;
                while (e.PropertyName == nameof(Application.MainPage) && navigation?.ModalStack.Count > 0)
                {
                    navigation.PopModalAsync(false);
                }
            };
            Application.SetCurrentApplication(application);
        }

        /// <summary>
        /// The screen as text: the page, and the alert waiting for an answer if there is one.
        /// </summary>
        public static string Render()
        {
            Enter();
            var lines = Renderer.Render(VisibleRoot());
            if (PendingAlerts.Count > 0)
            {
                var alert = PendingAlerts.Peek().Alert;
                lines.Add($"---- {alert.Title} ----");
                if (!string.IsNullOrEmpty(alert.Message))
                {
                    lines.Add(alert.Message);
                }
                for (int i = 0; i < alert.Buttons.Count; i++)
                {
                    lines.Add($" [{i + 1}] {alert.Buttons[i]}");
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// One line as typed on the console, then runs until idle. A number taps, toggles or
        /// selects; a number and text types into an entry, picks a picker item or sets a stepper
        /// or slider; "row N" taps a list row; "drag N M" drags row N to row M; "back"; "quit".
        /// While an alert waits, the line answers it (by number or text; back dismisses it).
        /// Throws InputException for a line that does not fit the screen.
        /// </summary>
        public static void Send(string line)
        {
            Enter();
            HandleLine(line);
            RunUntilIdle();
        }

        /// <summary>
        /// Taps the <paramref name="occurrence"/>-th shown button (or tab, or tappable label)
        /// whose text is <paramref name="text"/>.
        /// </summary>
        public static void Tap(string text, int occurrence = 1)
        {
            Enter();
            Renderer.Render(VisibleRoot());
            var matches = Renderer.Controls.Where(control => control.Text == text).ToList();
            if (matches.Count < occurrence)
            {
                throw new InputException($"No \"{text}\" to tap on the screen:{Environment.NewLine}{Render()}");
            }
            Activate(matches[occurrence - 1], string.Empty);
            RunUntilIdle();
        }

        /// <summary>
        /// Types <paramref name="text"/> into the <paramref name="entry"/>-th shown entry and
        /// presses enter.
        /// </summary>
        public static void Type(string text, int entry = 1)
        {
            Enter();
            Renderer.Render(VisibleRoot());
            var entries = Renderer.Controls.Where(control => control.Element is Entry).ToList();
            if (entries.Count < entry)
            {
                throw new InputException($"No entry {entry} on the screen:{Environment.NewLine}{Render()}");
            }
            Activate(entries[entry - 1], text);
            RunUntilIdle();
        }

        /// <summary>
        /// Answers the next alerts or action sheets with these button texts, in order: the one
        /// waiting now, then those still to come.
        /// </summary>
        public static void Answer(params string[] answers)
        {
            Enter();
            foreach (var answer in answers)
            {
                QueuedAnswers.Enqueue(answer);
            }
            RunUntilIdle();
        }

        /// <summary>
        /// Runs the app's queued work, due timers and the continuations of what it awaits until
        /// nothing is left, an alert waits for an answer, or it stays quiet for a while.
        /// </summary>
        public static void RunUntilIdle()
        {
            Enter();
            int busyWaits = 0;
            while (true)
            {
                if (Loop.RunOne())
                {
                    Sync();
                    continue;
                }
                Sync();
                if (AnswerFromQueue())
                {
                    continue;
                }
                if (Loop.Operations <= 0 || PendingAlerts.Count > 0)
                {
                    return;
                }
                var processorTime = ProcessorTime();
                // Work the app runs off the loop (a file read, the JIT on a busy machine) keeps it
                // from counting as quiet while the process still uses the processor, or while that
                // work still waits in the thread pool's queue for a thread.
                if (!Loop.Wait(QuietTime, () => Loop.Operations <= 0)
                    && ((ProcessorTime() - processorTime < QuietTime / 8 && ThreadPool.PendingWorkItemCount == 0) || ++busyWaits > 25))
                {
                    return;
                }
            }
        }

        private static TimeSpan ProcessorTime() => System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;

        /// <summary>
        /// The console: prints the screen after each change and takes lines from
        /// <paramref name="input"/> until quit or the end of the input (which also quits).
        /// </summary>
        public static void RunConsole(TextReader input, TextWriter output)
        {
            Enter();
            Output = output;
            bool echo = Console.IsInputRedirected;
            var lines = new ConcurrentQueue<string>();
            bool inputEnded = false;
            var reader = new Thread(() =>
            {
                string read;
                while ((read = input.ReadLine()) != null)
                {
                    lines.Enqueue(read);
                    Loop.Wake();
                }
                inputEnded = true;
                Loop.Wake();
            }) { IsBackground = true, Name = "console input" };
            reader.Start();

            string shown = null;
            while (true)
            {
                try
                {
                    RunUntilIdle();
                }
                catch (Exception e)
                {
                    output.WriteLine("The app failed: " + e);
                }
                string screen = Render();
                if (screen != shown)
                {
                    output.WriteLine();
                    output.WriteLine(screen);
                    shown = screen;
                }
                if (Ended)
                {
                    return;
                }

                if (lines.TryDequeue(out string line))
                {
                    if (echo)
                    {
                        output.WriteLine("> " + line);
                    }
                    try
                    {
                        HandleLine(line);
                    }
                    catch (InputException e)
                    {
                        output.WriteLine(e.Message);
                    }
                    catch (Exception e)
                    {
                        output.WriteLine("The app failed: " + e);
                    }
                }
                else if (Volatile.Read(ref inputEnded))
                {
                    HandleLine("quit");
                }
                else
                {
                    Loop.Wait(null, () => !lines.IsEmpty || Volatile.Read(ref inputEnded));
                }
            }
        }

        /// <summary>
        /// Puts the app to sleep (through the activity when there is one) and ends the console.
        /// </summary>
        internal static void Quit()
        {
            if (Ended)
            {
                return;
            }
            Ended = true;
            if (_activity != null)
            {
                _activity.PerformStop();
            }
            else
            {
                Application.Current?.SendSleep();
            }
        }

        internal static void Log(string message)
        {
            Output.WriteLine("[log] " + message);
        }

        /// <summary>
        /// Binds the UI loop to the calling thread: the app's work runs there, and its awaits
        /// come back to the loop.
        /// </summary>
        private static void Enter()
        {
            if (Loop == null)
            {
                throw new InputException("Host.Start must be called first.");
            }
            Loop.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Loop);
        }

        private static void HandleLine(string line)
        {
            string[] words = (line ?? string.Empty).Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string first = words.Length > 0 ? words[0] : string.Empty;
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;

            if (PendingAlerts.Count > 0)
            {
                AnswerFromLine((line ?? string.Empty).Trim());
                return;
            }
            if (first.Length == 0)
            {
                return;
            }

            Renderer.Render(VisibleRoot());
            switch (first)
            {
                case "quit":
                    Quit();
                    return;
                case "back":
                    Back();
                    return;
                case "row":
                    var row = FindRow(rest);
                    if (row.List is SfListView sfList)
                    {
                        sfList.TapRow(row.Index);
                    }
                    else
                    {
                        var listView = (ListView)row.List;
                        listView.NotifyRowTapped(row.Index, ((ITemplatedItemsView<Cell>)listView).TemplatedItems[row.Index]);
                    }
                    return;
                case "drag":
                    string[] numbers = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    var from = FindRow(numbers.Length == 2 ? numbers[0] : string.Empty);
                    var to = FindRow(numbers[1]);
                    if (from.List != to.List || !(from.List is SfListView dragList) || dragList.DragStartMode == DragStartMode.None)
                    {
                        throw new InputException("Rows are dragged within one list that allows it.");
                    }
                    dragList.DragRow(from.Index, to.Index);
                    return;
            }

            if (!int.TryParse(first, out int number) || number < 1 || number > Renderer.Controls.Count)
            {
                throw new InputException("Type a number shown in [ ], a number and text, row N, drag N M, back or quit.");
            }
            Activate(Renderer.Controls[number - 1], rest);
        }

        private static ConsoleRenderer.RowRef FindRow(string text)
        {
            if (!int.TryParse(text, out int number) || number < 1 || number > Renderer.Rows.Count)
            {
                throw new InputException($"There is no row {text}.");
            }
            return Renderer.Rows[number - 1];
        }

        /// <summary>
        /// Does to a numbered element what a touch (and typing <paramref name="text"/>) would.
        /// </summary>
        private static void Activate(ConsoleRenderer.Control control, string text)
        {
            if (control.Element is VisualElement visual && !visual.IsEnabled)
            {
                throw new InputException($"[{Renderer.Controls.IndexOf(control) + 1}] is disabled.");
            }
            switch (control.Element)
            {
                case SfTabView tabView:
                    tabView.SelectedIndex = control.Tab;
                    break;
                case TabbedPage tabbedPage:
                    tabbedPage.CurrentPage = tabbedPage.Children.First(child => child.Title?.Trim() == control.Text);
                    break;
                case Button button:
                    button.SendClicked();
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case Entry entry:
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Picker picker:
                    int index = picker.Items.IndexOf(text);
                    if (index < 0)
                    {
                        throw new InputException($"Pick one of: {string.Join(" | ", picker.Items)}");
                    }
                    picker.SelectedIndex = index;
                    break;
                case Stepper stepper:
                    stepper.Value = text == "+" ? stepper.Value + stepper.Increment : text == "-" ? stepper.Value - stepper.Increment : ParseNumber(text);
                    break;
                case Slider slider:
                    slider.Value = ParseNumber(text);
                    break;
                case View view:
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }
                    break;
            }
        }

        private static double ParseNumber(string text)
        {
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value))
            {
                throw new InputException("Type the number and a value.");
            }
            return value;
        }

        /// <summary>
        /// The back button as Android handles it: the top modal page, else the main page, may
        /// take it; an untaken modal page is closed; at the first page it closes the app.
        /// </summary>
        private static void Back()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                Quit();
                return;
            }
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                {
                    main.Navigation.PopModalAsync();
                }
            }
            else if (!main.SendBackButtonPressed())
            {
                Output.WriteLine("(back on the first page closes the app)");
                Quit();
            }
        }

        private static void ShowAlert(AlertArguments arguments)
        {
            var alert = new ShownAlert(arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel });
            ShownAlerts.Add(alert);
            PendingAlerts.Enqueue((alert, index =>
            {
                alert.Answer = index >= 0 ? alert.Buttons[index] : null;
                arguments.SetResult(index >= 0 && arguments.Accept != null && index == 0);
            }));
        }

        private static void ShowActionSheet(ActionSheetArguments arguments)
        {
            var buttons = (arguments.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { arguments.Destruction, arguments.Cancel });
            var alert = new ShownAlert(arguments.Title, null, buttons);
            ShownAlerts.Add(alert);
            PendingAlerts.Enqueue((alert, index =>
            {
                alert.Answer = index >= 0 ? alert.Buttons[index] : null;
                arguments.SetResult(alert.Answer);
            }));
        }

        private static void AnswerFromLine(string line)
        {
            var (alert, resolve) = PendingAlerts.Peek();
            int index;
            if (line == "back")
            {
                index = -1;
            }
            else if (int.TryParse(line, out int number) && number >= 1 && number <= alert.Buttons.Count)
            {
                index = number - 1;
            }
            else
            {
                index = alert.Buttons.ToList().IndexOf(line);
                if (index < 0)
                {
                    throw new InputException($"Answer \"{alert.Title}\" with a number from 1 to {alert.Buttons.Count} (or back).");
                }
            }
            PendingAlerts.Dequeue();
            resolve(index);
        }

        private static bool AnswerFromQueue()
        {
            if (PendingAlerts.Count == 0 || QueuedAnswers.Count == 0)
            {
                return false;
            }
            var (alert, resolve) = PendingAlerts.Peek();
            string answer = QueuedAnswers.Dequeue();
            int index = alert.Buttons.ToList().IndexOf(answer);
            if (index < 0)
            {
                throw new InputException($"\"{answer}\" is not an answer of the alert {alert}");
            }
            PendingAlerts.Dequeue();
            resolve(index);
            return true;
        }

        private static Page VisibleRoot()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }
            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        /// <summary>
        /// The visible root page and its current pages, outermost first.
        /// </summary>
        private static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            for (var page = VisibleRoot(); page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// Does what the Android renderers do when pages come and go: pages that have a renderer
        /// (main page, modal pages and the pages they hold) are platform-enabled, so their alerts
        /// show; pages that left the screen get OnDisappearing, pages that came on it
        /// OnAppearing.
        /// </summary>
        private static void Sync()
        {
            var main = Application.Current?.MainPage;
            var alive = new HashSet<Page>();
            if (main != null)
            {
                AddWithChildren(main, alive);
                foreach (var modal in main.Navigation.ModalStack)
                {
                    AddWithChildren(modal, alive);
                }
            }
            foreach (var page in EnabledPages.Where(page => !alive.Contains(page)).ToList())
            {
                EnabledPages.Remove(page);
                page.IsPlatformEnabled = false;
            }
            foreach (var page in alive.Where(page => !EnabledPages.Contains(page)))
            {
                EnabledPages.Add(page);
                page.IsPlatformEnabled = true;
            }

            // As the Android renderer does, a scroll request is carried out at once and reported
            // finished, so ScrollToAsync completes.
            foreach (var scrollView in alive.SelectMany(Descendants).OfType<ScrollView>().Where(ScrollViews.Add).ToList())
            {
                scrollView.ScrollToRequested += (sender, e) => ((IScrollViewController)sender).SendScrollFinished();
            }

            for (int round = 0; round < 10; round++)
            {
                var visible = VisiblePages();
                if (visible.SequenceEqual(_shownPages))
                {
                    return;
                }
                var previous = _shownPages;
                _shownPages = visible;
                foreach (var page in Enumerable.Reverse(previous).Where(page => !visible.Contains(page)))
                {
                    page.SendDisappearing();
                }
                foreach (var page in visible.Where(page => !previous.Contains(page)))
                {
                    page.SendAppearing();
                }
            }
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static void AddWithChildren(Page page, HashSet<Page> pages)
        {
            if (!pages.Add(page))
            {
                return;
            }
            IEnumerable<Page> children = page is NavigationPage navigationPage ? navigationPage.Navigation.NavigationStack
                : page is TabbedPage tabbedPage ? tabbedPage.Children : Enumerable.Empty<Page>();
            foreach (var child in children)
            {
                AddWithChildren(child, pages);
            }
        }
    }
}
