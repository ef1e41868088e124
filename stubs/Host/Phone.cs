// Stands in for the phone and Xamarin.Forms' platform: starts the app as a phone does
// (new App(), SendStart), shows the shown page as text and takes typed taps on it.
// Commands, one a line on standard input: show; tap <text>; type <field>=<text>;
// pick <picker>=<item>; date <n>=<yyyy-mm-dd>; back; menu; network on|off; photo <file>;
// location <lat> <lng>; signin <name> <email>; quit.
// Options: --api URL, --device-token T, --alert ID, --aviso ID.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Akavache;
using FFImageLoading.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Share;
using Xamarin.Auth;
using Xamarin.Auth.XamarinForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.Views;

namespace ZenlaDor.Host
{
	public class Program
	{
		public static void Main(string[] args)
		{
			var phone = Phone.Start(args);
			Console.WriteLine(phone.Screen);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "quit")
					break;
				if (line == "")
					continue;
				if (Console.IsInputRedirected)
					Console.WriteLine("> " + line);
				Console.WriteLine(phone.Do(line));
			}
		}
	}

	/// <summary>
	/// The phone: its UI thread, its platform, the app on it and what its screen shows.
	/// </summary>
	public class Phone
	{
		// A list shows this many rows at once, so only these get ItemAppearing.
		const int ScreenRows = 10;

		readonly MainLoop loop = new MainLoop();
		readonly List<string> printed = new List<string>();
		readonly List<Alert> alerts = new List<Alert>();
		readonly ConditionalWeakTable<ListView, HashSet<object>> rowsShown = new ConditionalWeakTable<ListView, HashSet<object>>();
		List<Page> appeared = new List<Page>();
		App app;

		// The app's HTTP requests in flight: the screen is still loading while any runs.
		static int requests;
		static readonly ActivityListener http = new ActivityListener
		{
			ShouldListenTo = source => source.Name == "System.Net.Http",
			Sample = (ref ActivityCreationOptions<ActivityContext> o) => ActivitySamplingResult.PropagationData,
			ActivityStarted = a => Interlocked.Increment(ref requests),
			ActivityStopped = a => Interlocked.Decrement(ref requests),
		};

		static Phone() => ActivitySource.AddActivityListener(http);

		/// <summary>
		/// The last screen printed.
		/// </summary>
		public string Screen { get; private set; }

		public static Phone Start(string[] args)
		{
			var phone = new Phone();
			phone.loop.Crashed = e => phone.Print("app error: " + e.GetType().Name + ": " + e.Message);
			phone.loop.Run(() =>
			{
				Device.PlatformServices = new PlatformServices(phone.loop, phone.Print);
				Device.SetIdiom(TargetIdiom.Phone);
				DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());

				// Page.DisplayAlert and DisplayActionSheet send these to the platform, which shows the dialog.
				MessagingCenter.Subscribe<Page, AlertArguments>(phone, "Xamarin.SendAlert", (page, a) =>
					phone.alerts.Add(new Alert { Title = a.Title, Message = a.Message, Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(), Answer = b => a.SetResult(b == a.Accept) }));
				MessagingCenter.Subscribe<Page, ActionSheetArguments>(phone, "Xamarin.ShowActionSheet", (page, a) =>
					phone.alerts.Add(new Alert { Title = a.Title, Message = "", Buttons = (a.Buttons ?? new string[0]).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToList(), Answer = b => a.SetResult(b) }));
				CrossShare.Current.Shared += (message, options) => phone.Print("share: " + message.Title + " | " + message.Text + " | " + message.Url);

				AppCommonData.UrlMiratixApi = Arg(args, "--api", "http://127.0.0.1:3000");
				AppCommonData.device_id = Arg(args, "--device-token", "host-device-token");
				AppCommonData.Notification_id_alert = Arg(args, "--alert", null);
				AppCommonData.Notification_id_aviso = Arg(args, "--aviso", null);

				phone.app = new App();
				phone.app.SendStart();
				return 0;
			});
			phone.Screen = phone.Settle();
			return phone;
		}

		static string Arg(string[] args, string name, string fallback)
		{
			int i = Array.LastIndexOf(args, name);
			return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
		}

		void Print(string line)
		{
			lock (printed)
				printed.Add(line);
		}

		/// <summary>
		/// Runs one typed command on the UI thread, waits for the screen to settle and returns
		/// what was printed: the screen, or the error line.
		/// </summary>
		public string Do(string command)
		{
			string error;
			try
			{
				error = loop.Run(() => Run(command.Trim()));
			}
			catch (Exception e)
			{
				error = "app error: " + e.GetType().Name + ": " + e.Message;
			}
			if (error != null)
				return error;

			Screen = Settle();
			lock (printed)
			{
				var output = string.Join("\n", printed.Concat(new[] { Screen }));
				printed.Clear();
				return output;
			}
		}

		/// <summary>
		/// Returns the screen once it has stayed the same for a moment with nothing loading,
		/// waiting 30 seconds at most.
		/// </summary>
		string Settle()
		{
			var watch = Stopwatch.StartNew();
			string last = null;
			long since = 0;
			while (true)
			{
				bool busy = false;
				string screen;
				try
				{
					screen = loop.Run(() =>
					{
						ShowPages();
						return Text(out busy);
					});
				}
				catch (Exception e)
				{
					return "app error: " + e.GetType().Name + ": " + e.Message;
				}
				if (screen != last)
				{
					last = screen;
					since = watch.ElapsedMilliseconds;
				}
				else if (!busy && Volatile.Read(ref requests) == 0 && watch.ElapsedMilliseconds - since >= 500)
					return screen;
				if (watch.ElapsedMilliseconds > 30000)
					return screen;
				Thread.Sleep(50);
			}
		}

		// ---- pages on the screen

		Page Root()
		{
			var modals = app.MainPage.Navigation.ModalStack;
			return modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
		}

		/// <summary>
		/// The page the screen shows: the top modal page, else MainPage, going into a
		/// MasterDetailPage's menu when it is open or else its detail, and into NavigationPages.
		/// </summary>
		Page Shown()
		{
			var page = Root();
			while (true)
			{
				if (page is FlyoutPage flyout)
					page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
				else if (page is NavigationPage navigation && navigation.CurrentPage != null)
					page = navigation.CurrentPage;
				else
					return page;
			}
		}

		/// <summary>
		/// The pages the platform has on screen: a MasterDetailPage has both its menu and its
		/// detail, a NavigationPage its current page.
		/// </summary>
		static void OnScreen(Page page, List<Page> pages)
		{
			if (page == null)
				return;
			pages.Add(page);
			if (page is NavigationPage navigation)
				OnScreen(navigation.CurrentPage, pages);
			if (page is FlyoutPage flyout)
			{
				OnScreen(flyout.Flyout, pages);
				OnScreen(flyout.Detail, pages);
			}
		}

		/// <summary>
		/// Sends Disappearing to the pages that left the screen and Appearing to those that came.
		/// </summary>
		void ShowPages()
		{
			var pages = new List<Page>();
			OnScreen(Root(), pages);
			foreach (var page in appeared.Except(pages).Reverse())
				page.SendDisappearing();
			foreach (var page in pages)
			{
				page.IsPlatformEnabled = true;
				if (!appeared.Contains(page))
					page.SendAppearing();
			}
			appeared = pages;
		}

		// ---- the screen as text

		class Line
		{
			public string Text;
			public string Name;
			public Action Tap;
			public InputView Field;
			public Picker Picker;
			public DatePicker Date;
			public bool Busy;
		}

		class Alert
		{
			public string Title;
			public string Message;
			public List<string> Buttons;
			public Action<string> Answer;
		}

		string Text(out bool busy)
		{
			var page = Shown();
			var lines = Lines(page);
			// A pending alert waits for the user, whatever still shows as loading.
			busy = lines.Any(l => l.Busy) && alerts.Count == 0;
			var text = new List<string> { "== " + page.GetType().Name + ": " + page.Title };
			text.AddRange(lines.Select(l => (l.Tap != null ? "* " : "  ") + l.Text));
			foreach (var alert in alerts)
				text.Add(string.Join(": ", new[] { "alert", alert.Title, alert.Message?.Replace("\n", " ").Trim() }.Where(t => !string.IsNullOrEmpty(t)))
					+ " " + string.Join(" ", alert.Buttons.Select(b => "[" + b + "]")));
			return string.Join("\n", text);
		}

		List<Line> Lines(Page page)
		{
			var lines = new List<Line>();
			if (page.IsBusy)
				lines.Add(new Line { Text = "[busy]", Busy = true });
			if (page is LoginFacebookPage || page is LoginTwiterPage)
				lines.Add(new Line { Text = "sign in: signin <name> <email>" });
			if (page is AuthenticatorPage)
				lines.Add(new Line { Text = "sign in: signin <name> <email>, or back to cancel" });
			if (page is ContentPage content && content.Content != null)
				Add(content.Content, lines);
			foreach (var item in page.ToolbarItems)
			{
				var name = string.IsNullOrEmpty(item.Text) ? (item.IconImageSource as FileImageSource)?.File : item.Text;
				lines.Add(new Line { Text = "toolbar: " + name, Name = name, Tap = ((IMenuItemController)item).Activate });
			}
			int fields = 0, pickers = 0, dates = 0;
			foreach (var line in lines)
			{
				if (line.Field != null)
					line.Text = (line.Field is Editor ? "editor " : "entry ") + ++fields + " " + line.Text;
				if (line.Picker != null)
					line.Text = "picker " + ++pickers + " " + line.Text;
				if (line.Date != null)
					line.Text = "date " + ++dates + ": " + line.Text;
			}
			return lines;
		}

		void Add(Element element, List<Line> lines)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			Action tapped = tap == null ? null : () => tap.SendTapped((View)element);
			switch (element)
			{
				case Label label:
					var text = label.FormattedText?.ToString() ?? label.Text;
					if (!string.IsNullOrEmpty(text))
						lines.Add(new Line { Text = text, Name = text, Tap = tapped });
					return;
				case Button button:
					lines.Add(new Line { Text = "[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"), Name = button.Text, Tap = button.IsEnabled ? button.SendClicked : null });
					return;
				case Image image:
					// Art is left out; an image shows when it can be tapped, comes from the
					// network or is the user's picture.
					var source = Source(image.Source);
					if (tapped != null || image.Source is UriImageSource || image is CircleImage)
						lines.Add(new Line { Text = "image " + source, Name = source, Tap = tapped });
					return;
				case CachedImage cached:
					lines.Add(new Line { Text = "image " + Source(cached.Source), Name = Source(cached.Source), Tap = tapped });
					return;
				case InputView input:
					var shown = input is Entry entry && entry.IsPassword ? new string('*', (input.Text ?? "").Length) : input.Text;
					lines.Add(new Line { Text = "\"" + input.Placeholder + "\": " + shown, Name = input.Placeholder, Field = input });
					return;
				case Picker picker:
					lines.Add(new Line { Text = "\"" + picker.Title + "\": " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(none)") + " [" + string.Join(", ", picker.Items) + "]", Name = picker.Title, Picker = picker });
					return;
				case DatePicker date:
					lines.Add(new Line { Text = date.Date.ToString("yyyy-MM-dd"), Date = date });
					return;
				case ActivityIndicator indicator:
					if (indicator.IsRunning)
						lines.Add(new Line { Text = "[loading]", Busy = true });
					return;
				case ListView list:
					Rows(list, lines);
					return;
				case WebView web:
					lines.Add(new Line { Text = "web: " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html) });
					return;
				case Map map:
					var region = map.VisibleRegion;
					lines.Add(new Line { Text = "map region: " + (region == null ? "none" : Place(region.Center) + " (" + region.LatitudeDegrees.ToString(CultureInfo.InvariantCulture) + " x " + region.LongitudeDegrees.ToString(CultureInfo.InvariantCulture) + " degrees)") });
					foreach (var pin in map.Pins)
						lines.Add(new Line { Text = "pin: " + pin.Label + " | " + pin.Address + " (" + Place(pin.Position) + ")" });
					return;
				case SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segments:
					for (int i = 0; i < segments.Children.Count; i++)
					{
						int index = i;
						var option = segments.Children[i].Text;
						lines.Add(new Line { Text = "segment: " + option + (segments.SelectedSegment == i ? " (selected)" : ""), Name = option, Tap = () => segments.SelectedSegment = index });
					}
					return;
			}
			if (tapped != null)
			{
				// A tappable layout is one line holding what it shows.
				var texts = new List<string>();
				Texts(element, texts);
				var joined = string.Join(" | ", texts);
				lines.Add(new Line { Text = joined, Name = joined, Tap = tapped });
				return;
			}
			foreach (var child in element.LogicalChildren)
				Add(child, lines);
		}

		/// <summary>
		/// A list: its header, its rows (each row's texts and picture names), its footer.
		/// </summary>
		void Rows(ListView list, List<Line> lines)
		{
			if (list.HeaderElement != null)
				Add(list.HeaderElement, lines);
			if (list.IsRefreshing)
				lines.Add(new Line { Text = "[refreshing]", Busy = true });
			else if (list.IsPullToRefreshEnabled && list.RefreshCommand != null)
				lines.Add(new Line { Text = "refresh (pull down)", Name = "refresh", Tap = () => { list.IsRefreshing = true; list.SendRefreshing(); } });

			var shown = rowsShown.GetOrCreateValue(list);
			var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			for (int i = 0; i < cells.Count; i++)
			{
				int index = i;
				var cell = cells[i];
				if (i < ScreenRows && shown.Add(cell.BindingContext))
					list.SendCellAppearing(cell);
				var texts = new List<string>();
				switch (cell)
				{
					case ViewCell view:
						Texts(view.View, texts);
						break;
					case TextCell textCell:
						texts.Add(textCell.Text);
						texts.Add(textCell.Detail);
						break;
				}
				var text = string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
				lines.Add(new Line { Text = "row: " + text, Name = text, Tap = () => list.NotifyRowTapped(index, cell) });
			}
			if (list.FooterElement != null)
				Add(list.FooterElement, lines);
		}

		static void Texts(Element element, List<string> texts)
		{
			if (element == null || element is VisualElement visual && !visual.IsVisible)
				return;
			if (element is Label label)
				texts.Add(label.FormattedText?.ToString() ?? label.Text);
			else if (element is Image image)
				texts.Add(Source(image.Source));
			else if (element is CachedImage cached)
				texts.Add(Source(cached.Source));
			else
				foreach (var child in element.LogicalChildren)
					Texts(child, texts);
		}

		static string Source(ImageSource source)
		{
			if (source is StreamImageSource)
				return "(photo)";
			return (source as FileImageSource)?.File ?? (source as UriImageSource)?.Uri?.ToString();
		}

		static string Place(Xamarin.Forms.Maps.Position position)
		{
			return position.Latitude.ToString(CultureInfo.InvariantCulture) + ", " + position.Longitude.ToString(CultureInfo.InvariantCulture);
		}

		// ---- commands

		/// <summary>
		/// Runs a command on the UI thread; returns an error line, or null when it ran.
		/// </summary>
		string Run(string command)
		{
			int space = command.IndexOf(' ');
			var verb = space < 0 ? command : command.Substring(0, space);
			var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
			switch (verb)
			{
				case "show":
					return null;
				case "tap":
					return Tap(rest);
				case "type":
					return Type(rest);
				case "pick":
					return Pick(rest);
				case "date":
					return SetDate(rest);
				case "back":
					return Back();
				case "menu":
					var flyout = Flyout();
					if (flyout == null)
						return "error: this screen has no side menu";
					flyout.IsPresented = !flyout.IsPresented;
					return null;
				case "network":
					if (rest != "on" && rest != "off")
						break;
					CrossConnectivity.Current.IsConnected = rest == "on";
					return null;
				case "photo":
					if (!File.Exists(rest))
						return "error: no such file: " + rest;
					CrossMedia.Current.PhotoPath = Path.GetFullPath(rest);
					return null;
				case "location":
					var numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (numbers.Length != 2 || !double.TryParse(numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) || !double.TryParse(numbers[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
						return "error: location <lat> <lng>";
					CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position(lat, lng);
					return null;
				case "signin":
					return SignIn(rest);
			}
			return "error: unknown command: " + command + " (show, tap, type, pick, date, back, menu, network on|off, photo, location, signin, quit)";
		}

		/// <summary>
		/// Finds by name: an exact match without regard to case first, else the first that
		/// contains the text.
		/// </summary>
		static T Find<T>(IEnumerable<T> items, Func<T, string> name, string text) where T : class
		{
			if (text == "")
				return null;
			return items.FirstOrDefault(i => string.Equals(name(i), text, StringComparison.OrdinalIgnoreCase))
				?? items.FirstOrDefault(i => name(i) != null && name(i).Contains(text, StringComparison.OrdinalIgnoreCase));
		}

		string Tap(string text)
		{
			foreach (var alert in Enumerable.Reverse(alerts))
			{
				var button = Find(alert.Buttons, b => b, text);
				if (button != null)
				{
					alerts.Remove(alert);
					alert.Answer(button);
					return null;
				}
			}
			var line = Find(Lines(Shown()).Where(l => l.Tap != null), l => l.Name, text);
			if (line == null)
				return "error: nothing to tap matches \"" + text + "\"";
			line.Tap();
			return null;
		}

		/// <summary>
		/// Picks a line by its number among its kind on the screen, or by name.
		/// </summary>
		static Line Pick(List<Line> lines, string key)
		{
			if (int.TryParse(key, out int n))
				return n >= 1 && n <= lines.Count ? lines[n - 1] : null;
			return Find(lines, l => l.Name, key);
		}

		string Type(string rest)
		{
			int eq = rest.IndexOf('=');
			if (eq < 0)
				return "error: type <field>=<text>";
			var key = rest.Substring(0, eq).Trim();
			var line = Pick(Lines(Shown()).Where(l => l.Field != null).ToList(), key);
			if (line == null)
				return "error: no entry matches \"" + key + "\"";
			line.Field.Text = rest.Substring(eq + 1);
			return null;
		}

		string Pick(string rest)
		{
			int eq = rest.IndexOf('=');
			if (eq < 0)
				return "error: pick <picker>=<item>";
			var key = rest.Substring(0, eq).Trim();
			var line = Pick(Lines(Shown()).Where(l => l.Picker != null).ToList(), key);
			if (line == null)
				return "error: no picker matches \"" + key + "\"";
			var item = Find(line.Picker.Items, i => i, rest.Substring(eq + 1).Trim());
			if (item == null)
				return "error: the picker has no item \"" + rest.Substring(eq + 1).Trim() + "\"";
			line.Picker.SelectedIndex = line.Picker.Items.IndexOf(item);
			return null;
		}

		string SetDate(string rest)
		{
			int eq = rest.IndexOf('=');
			if (eq < 0 || !DateTime.TryParseExact(rest.Substring(eq + 1).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
				return "error: date <n>=<yyyy-mm-dd>";
			var line = Pick(Lines(Shown()).Where(l => l.Date != null).ToList(), rest.Substring(0, eq).Trim());
			if (line == null)
				return "error: no date picker " + rest.Substring(0, eq).Trim();
			line.Date.Date = day;
			return null;
		}

		FlyoutPage Flyout()
		{
			var pages = new List<Page>();
			OnScreen(Root(), pages);
			return pages.OfType<FlyoutPage>().FirstOrDefault();
		}

		/// <summary>
		/// The device's back button: cancels a sign-in (and closes its page), pops a modal page,
		/// closes the open menu, else goes back in the shown NavigationPage.
		/// </summary>
		string Back()
		{
			if (Shown() is AuthenticatorPage sign)
			{
				sign.Authenticator.Complete(null);
				Root().SendBackButtonPressed();
				return null;
			}
			var modals = app.MainPage.Navigation.ModalStack;
			if (modals.Count > 0)
			{
				if (!modals[modals.Count - 1].SendBackButtonPressed())
					app.MainPage.Navigation.PopModalAsync();
				return null;
			}
			var flyout = Flyout();
			if (flyout != null && flyout.IsPresented)
			{
				flyout.IsPresented = false;
				return null;
			}
			if (!app.MainPage.SendBackButtonPressed())
				return "error: nothing to go back to (on a phone the app would close)";
			return null;
		}

		/// <summary>
		/// Does what the sign-in renderers leave for the app: the profile, the account type and
		/// the token, then the province page; or completes Xamarin.Auth's authenticator.
		/// </summary>
		string SignIn(string rest)
		{
			int space = rest.LastIndexOf(' ');
			if (space <= 0)
				return "error: signin <name> <email>";
			var name = rest.Substring(0, space).Trim();
			var email = rest.Substring(space + 1);
			var token = "token-" + Guid.NewGuid().ToString("N");
			switch (Shown())
			{
				case AuthenticatorPage sign:
					// The sign-in ends and its page closes, as the renderer does.
					sign.Authenticator.Complete(new Account(name, new Dictionary<string, string> { { "access_token", token } }));
					Root().SendBackButtonPressed();
					return null;
				case LoginFacebookPage _:
					SignInFacebook(name, email, token);
					return null;
				case LoginTwiterPage _:
					SignInTwiter(name, email, token);
					return null;
			}
			return "error: no sign-in page is shown";
		}

		async void SignInFacebook(string name, string email, string token)
		{
			var profile = new FacebookResponse { Id = token, Name = name, Email = email, Picture = new FacebookResponse.PictureData { Data = new FacebookResponse.Data { Url = "" } } };
			await BlobCache.LocalMachine.InsertObject("FacebookProfilData", profile);
			await BlobCache.Secure.InsertObject("typeAccount", 0);
			await BlobCache.Secure.InsertObject("tokenfacebook", token);
			AppCommonData.TokenSocialRed = token;
			App.Instance.NavigateToMainPage();
		}

		async void SignInTwiter(string name, string email, string token)
		{
			var profile = new TwiterResponse { id = token, name = name, email = email, profile_image_url = "" };
			await BlobCache.LocalMachine.InsertObject("TwiterProfilData", profile);
			await BlobCache.Secure.InsertObject("typeAccount", 2);
			AppCommonData.TokenSocialRed = token;
			App.Instance.NavigateToMainPage();
		}
	}
}
