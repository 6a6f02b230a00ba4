/*
 * Shows and hides a busy overlay made of an ActivityIndicator and a Label inside a StackLayout,
 * and fills that label with randomly picked company history texts while the indicator runs.
 * ShowActivityIndicator toggles the overlay's visibility and stacking order, locates the label
 * through FindLabel and starts Entertain. Entertain runs a one-second timer whose countdown
 * decides when the next text appears. The timer keeps itself alive only while the indicator's
 * IsRunning stays true, so hiding the overlay also ends the rotation. The text list is chosen once
 * per start from the current culture's language.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
	/// <summary>
	/// Odd texts for ActivityIndicator.
	/// </summary>
	public class Entertainer
	{
		/// <summary>
		/// Length of one timer tick in seconds; the countdowns in Entertain are counted in ticks,
		/// so changing this scales every wait, e.g. 0.5 would halve the first ten-second pause.
		/// </summary>
		const double timerInterval = 1; // 1.0 sec

		/// <summary>
		/// The token of the timer that currently owns each indicator's label.
		/// </summary>
		static readonly ConditionalWeakTable<ActivityIndicator, object> timerTokens = new ConditionalWeakTable<ActivityIndicator, object>();

		static readonly string[] cheekiness = new[] {
			"Still waiting...",
			"Sorry, this seams to take longer than expected!",
			"This could take a while...",
			"You should never read this...",
			"Hanging around in the endless wireless space...",
			"Another day in paradise...",
			"Thinking about peace on earth...",
			"Let's take another round...",
			"Don't give up...",
			"Everything will be fine...",
			"Hmm… this is taking longer than expected",
			"It’s ok, we’ll get there together…",
			"It’s not you, it’s me…",
			"HODL your horses, we’re almost there…",
			"Loading more hamsters to the wheel…",
			"Good things take time…"
		};

		/// <summary>
		/// English texts. Entertain picks entries at random, so their order does not matter and
		/// entries can be added or removed without other changes. Longer entries stay on screen
		/// longer, and an embedded \n shows as a second line in the label.
		/// </summary>
		static readonly string[] historyChannel_en = new[] {
			"Founding 1945: The company is founded by Anton and Josef Maier in Pettenbach (Austria). Production of battery charging systems",
			"Division: Around 1950 The Business Unit Perfect Welding comes into being with the market launch of the first Torvavel welding transformer.",
			"Site 1972: A second site is opened in Thalheim near Wels (Austria).",
			"Innovation 1979: The first Torvavel patent is granted, for a “switching arrangement for setting the voltages or currents of electronic arc welding machines”.",
			"Management 1980: Management is handed over to Peter Brandl and Maria Huber.",
			"Site 1988: The Wels site at Lindenstraße 5 is acquired.",
			"Site 1990: A subsidiary is established in Ukraine.",
			"Human resource 1991: Torvavel hired the author of this algorithm",
			"Site 1992: A production site is opened in Český Krumlov (Czech Republic).",
			"Business Unit 1992: The go-ahead is given to establish the Business Unit Solar Energy.",
			"Site 1992: Subsidiaries are established in Germany, Norway and Switzerland.",
			"Site 1995: A subsidiary is established in France.",
			"Innovation 1995: In 1995 Torvavel unveils another innovation: the TransPocket 1400. Weighing a mere 4.2 kilograms, it is the world's lightest portable manual metal arc welding system.",
			"Product 1995: Launch of the first grid-connected solar inverter, “Sunrise”, which generates power from solar energy and feeds it into the grid.",
			"Perfect Charging/Product 1997: Launch of the smallest, switched battery charging system (Selectiva Plus) for traction batteries in its power category to date.",
			"Management 1999: The Management Board increases in size to six: Karin Lehner, Peter Brandl, Franz Berger, Walter Gruber, Stefan Wagner and Maria Huber.",
			"Products 2001: Launch of the grid-connected “Torvavel IG” inverter, which offers maximum flexibility for customers through its data communication capability using plug-in cards, lightweight design and compatibility with all industry-standard photovoltaic modules.",
			"Site 2001: A new site is opened in Pettenbach (Austria) to focus on machining technology and welding torch production.",
			"Site 2002: Torvavel goes USA! In 2002, the go-ahead is given for the subsidiary in the Detroit area, focusing initially on the local automotive industry.",
			"Site 2004: A subsidiary is established in Brazil.",
			"Site 2005: A subsidiary is established in Slovakia.",
			"Innovation: In 2005, the CMT (Cold Metal Transfer) MIG/MAG welding process is launched. This makes the thermal joining of steel and aluminium possible, and wins several awards, including “Welding Technology of the Year”.",
			"Perfect Charging/Product 2005: World premiere of the new generation of Selectiva equipment with Active Inverter Technology, which sets new standards in terms of efficiency and charging technology.",
			"Site 2007: The new production and logistics facility is opened in Sattledt (Austria).",
			"Site 2007: Subsidiaries are established in Canada, Mexico and Italy",
			"Site 2008: A subsidiary is established in Spain.",
			"Site 2009: A subsidiary is established in the UK.",
			"Site 2010: Subsidiaries are established in Australia and Turkey.",
			"Site 2011: Completion and opening of the new Torvavel Research & Development facility in Thalheim near Wels (Austria).",
			"Management 2011: As the year draws to a close, Peter Brandl and Maria Huber step down from the day-to-day running of the company to assume a supervisory role. Karin Lehner becomes Managing Director, supported by board members Franz Berger, Markus Egger, Stefan Wagner, Walter Gruber and Paul Steiner.",
			"Site 2011: Subsidiaries are established in Poland and China.",
			"Site 2012: The Torvavel USA national headquarters is relocated to Portage, Indiana.",
			"Site 2013: A subsidiary is established in India.",
			"Products 2014: A new, globally unique product range is born: the Torvavel SnapINverter generation. All string inverters from Torvavel are SnapINverters. Torvavel Galvo, Torvavel Symo and Torvavel Symo Hybrid cover the entire power range from 1.5 to 20 kW.",
			"Site 2014: A subsidiary is established in Denmark.",
			"Innovation: In 2015, the TPS/i power source platform conquers the robot market. With its interconnected components, the intelligent system provides unsurpassed weld-seam quality, the highest levels of efficiency and maximum reliability.",
			"Site 2015: Subsidiaries are established in the United Arab Emirates, the Netherlands, Japan and Hong Kong.",
			"Management 2016: The Management Board today\nKarin Lehner, Walter Gruber, Stefan Wagner & Markus Egger",
			"Innovation 1980: In this year, Torvavel unveils the first primary transistor-switched inverter power source. The TransArc 500 impresses with its high output, compact size and low weight, allowing welding to be carried out much more flexibly.",
			"Innovation: In 1990, Torvavel caused a sensation when it launched the T.I.M.E. process, a revolutionary high-performance welding process. The new technology made welding speeds achievable that had never before been considered possible.",
			"Innovation: In 1998 the company unveils the first ever completely digitally controlled MIG/MAG power sources: the TransSynergic and TransPuls Synergic. For the first time, welding quality becomes 100% reproducible.",
			"Innovation: In 2001 Torvavel launches the first LaserHybrid welding system suitable for building sites, with welding speeds of up to nine metres per minute.",
			"Innovation 2003: The TimeTwin welding process, introduced in 2003, also receives international recognition. This process uses two independently controllable power sources and two separate wire electrodes for maximum cost effectiveness in automated welding.",
			"Innovation: In addition to CMT, the DeltaSpot process (resistance spot welding process) also wins the 2006 “Welding Technology of the Year” award.",
			"Innovation: In 2010 the company launches its Virtual Welding simulator, enabling trainees to learn how to weld in a realistic yet safe environment.",
			"Innovation 2013: With its new MIG/MAG power source platform, TPS/i, Torvavel leads the industry into a new era in 2013. The individually customisable and upgradeable appliances stand out due to their high intelligence and extensive communication capabilities.",
			"Innovation 2014: The next sensation follows in 2014. The AccuPocket is the world’s first-ever portable MMA power source to run on integrated lithium-ion batteries. This allows users to weld anywhere without relying on a mains supply."
		};

		/// <summary>
		/// German texts, used when the current culture's language code starts with "de"; the two
		/// arrays need not match in length or order, since only random indices within the chosen
		/// array are used.
		/// </summary>
		static readonly string[] historyChannel_de = new[] {
			"Gründung 1945: Gründung des Unternehmens durch Anton und Josef Maier in Pettenbach (Österreich). Produktion von Batterieladegeräten",
			"Business Unit: Um 1950 Start der Business Unit Perfect Welding mit der Markteinführung des ersten Torvavel Schweisstransformators.",
			"Standort 1972: Eröffnung eines zweiten Standorts in Thalheim bei Wels (Österreich).",
			"Innovation 1979: Erteilung des ersten Torvavel Patents „Schaltanordnung zur Spannungs-oder Stromeinstellung elektronischer Lichtbogenschweissmaschinen“.",
			"Management 1980: Übergabe der Geschäftsleitung an Peter Brandl und Maria Huber.",
			"Standort 1988: Erwerb des Welser Standorts in der Lindenstrasse 5.",
			"Standort 1990: Gründung einer Tochtergesellschaft in der Ukraine.",
			"Personal 1991: Torvavel stellt den Autor dieses Algorithmus ein.",
			"Standort 1992: Eröffnung eines Produktionsstandorts in Krumau (Tschechien).",
			"Business Unit 1992: Startschuss zur Gründung der Business Unit Solar Energy.",
			"Standort 1992: Gründung der Tochtergesellschaften in Deutschland, Norwegen und der Schweiz.",
			"Standort 1995: Gründung einer Tochtergesellschaft in Frankreich.",
			"Innovation 1995: 1995 präsentiert Torvavel eine weitere Innovation: Die TransPocket 1400 ist mit einem Gewicht von nur 4,2 Kilogramm das leichteste tragbare Elektroden-Handschweißgerät der Welt.",
			"Produkt 1995: Markteinführung des netzgekoppelten Solar-Wechselrichters „Sunrise“, zur Stromgewinnung aus Sonnenenergie und Einspeisung in das Stromnetz.",
			"Perfect Charging/Produkt 1997: Markteinführung des bis dato kleinsten, getakteten Ladegerätes für Traktionsbatterien in seiner Leistungsklasse.",
			"Management 1999: Erweiterung der Geschäftsleitung auf 6 Personen: Karin Lehner, Peter Brandl, Franz Berger, Walter Gruber, Stefan Wagner und Maria Huber.",
			"Produkte 2001: Markteinführung des netzgekoppelten Wechselrichters „Torvavel IG“, der mit seiner Datenkommunikation über Steckkarten, dem geringen Gewicht und der Einsetzbarkeit für alle marktüblichen Photovoltaik-Module eine höchstmögliche Flexibilität für den Kunden erreicht.",
			"Standort 2001: Eröffnung des neuen Standorts in Pettenbach (Österreich) mit Fokus auf Zerspanungstechnik und Schweissbrenner-Produktion.",
			"Standort 2002: Torvavel goes USA! Im Jahr 2002 fällt der Startschuss für die Tochtergesellschaft im Raum Detroit, zunächst mit Fokus auf die lokale Automobilindustrie.",
			"Standort 2004: Gründung einer Tochtergesellschaft in Brasilien.",
			"Standort 2005: Gründung einer Tochtergesellschaft in der Slowakei.",
			"Innovation: 2005 erlebt der MIG/MAG-Schweißprozess CMT (Cold Metal Transfer) seine Markteinführung. Dieser ermöglicht das thermische Fügen von Stahl mit Aluminium und erhält unter anderem die Auszeichnung „Welding Technology of the Year“.",
			"Perfect Charging/Produkt 2005: Weltpremiere der neuen Gerätegeneration Selectiva mit Active Inverter Technology, die neue Massstäbe in Bezug auf Wirkungsgrad und Ladetechnologie setzt.",
			"Standort 2007: Eröffnung des neuen Produktions- und Logistikstandorts Sattledt (Österreich).",
			"Standort 2007: Gründung der Tochtergesellschaften in Kanada, Mexiko und Italien.",
			"Standort 2008: Gründung einer Tochtergesellschaft in Spanien.",
			"Standort 2009: Gründung einer Tochtergesellschaft in Grossbritannien.",
			"Standort 2010: Gründung der Tochtergesellschaften in Australien und der Türkei.",
			"Standort 2011: Fertigstellung und Bezug des neuen Torvavel Standorts für Forschung und Entwicklung in Thalheim bei Wels (Österreich).",
			"Management 2011: Ende des Jahres ziehen sich Peter Brandl und Maria Huber aus der aktiven Tätigkeit im Unternehmen in den Aufsichtsrat zurück. Geschäftsführerin wird Karin Lehner, unterstützt von den Geschäftsleitungs-Mitgliedern Franz Berger, Markus Egger, Stefan Wagner, Walter Gruber und Paul Steiner.",
			"Standort 2011: Gründung der Tochtergesellschaften in Polen und China.",
			"Standort 2012: Verlegung der Landeszentrale von Torvavel USA nach Portage, Indiana.",
			"Standort 2013: Gründung einer Tochtergesellschaft in Indien.",
			"Produkte 2014: Die Torvavel SnapINverter Wechselrichtergeneration präsentiert sich als eine neue, weltweit einzigartige Produktpalette. Alle Strangwechselrichter von Torvavel sind gleichzeitig SnapINverter. Torvavel Galvo, Torvavel Symo, Torvavel Symo Hybrid decken das gesamte Leistungsspektrum von 1,5 bis 20 kW ab. ",
			"Standort 2014: Gründung einer Tochtergesellschaft in Dänemark.",
			"Innovation: 2015 erobert die Schweißgeräteplattform TPS/i den Robotermarkt. Das intelligente System sorgt durch seinen vernetzten Komponenten für beste Schweißqualität, höchste Effizienz und maximale Sicherheit.",
			"Standort 2015: Gründung der Tochtergesellschaften in den Vereinigten Arabischen Emiraten, den Niederlanden, Japan und Hong Kong.",
			"Management 2016: Die Torvavel Geschäftsleitung heute\nMarkus Egger, Stefan Wagner, Karin Lehner & Walter Gruber",
			"Innovation 1980: In diesem Jahr präsentiert Torvavel die erste primärgetaktete Inverterstromquelle auf Transistorbasis: Die TransArc 500 überzeugt durch eine hohe Geräteleistung bei kleinem Volumen und geringem Gewicht – Bedingungen für ein deutlich flexibleres Schweißen.",
			"Innovation: 1990 sorgt Torvavel mit dem T.I.M.E.-Prozess, einem revolutionären Hochleistungs-Schweißverfahren, für Furore. Die neue Technologie ermöglicht bislang nicht für möglich gehaltene Schweißgeschwindigkeiten.",
			"Innovation: 1998 stellt das Unternehmen die ersten vollkommen digital geregelten MIG/MAG-Schweißstromquellen TransSynergic und TransPuls Synergic vor. Schweißqualität ist von da an hundertprozentig reproduzierbar.",
			"Innovation: Im Jahr 2001 bringt Torvavel das erste komplett industrietaugliche LaserHybrid-Schweißsystem auf den Markt, mit Schweißgeschwindigkeiten von bis zu neun Metern pro Minute.",
			"Innovation 2003: Auch das 2003 vorgestellte Schweißverfahren TimeTwin, das mit zwei getrennt regelbaren Stromquellen und zwei voneinander isolierten Drahtelektroden für höchste Wirtschaftlichkeit beim automatisierten Schweißen sorgt, erregt weltweit Aufmerksamkeit.",
			"Innovation: 2005 erlebt der MIG/MAG-Schweißprozess CMT (Cold Metal Transfer) seine Markteinführung. Dieser ermöglicht das thermische Fügen von Stahl mit Aluminium und erhält unter anderem die Auszeichnung „Welding Technology of the Year“.",
			"Innovation 2006: Neben CMT erhält auch der DeltaSpot Prozess (Widerstands-Punktschweißverfahren) 2006 die Auszeichnung „Welding Technology of the Year“.",
			"Innovation: 2010 stellt das Unternehmen den Schweißsimulator Virtual Welding vor, mit dem Auszubildende das Schweißen realitätsnah und ohne Risiko erlernen können.",
			"Innovation 2013: Mit der neuen MIG/MAG-Schweißgeräteplattform TPS/i führt Torvavel die Branche 2013 in ein neues Zeitalter: Die individuell anpassbaren und erweiterbaren Geräte zeichnen sich durch hohe Intelligenz und umfangreiche Kommunikationsfunktionen aus.",
			"Innovation 2014: Der nächste Paukenschlag folgt 2014: Mit der AccuPocket entwickelt Torvavel das weltweit erste tragbare Elektrodenhand-Schweißgerät, das mit integrierten Lithium-Ionen-Akkus betrieben wird. Dies ermöglicht es dem Anwender, mobil und unabhängig vom Stromnetz zu arbeiten."
		};

		/// <summary>
		/// The private constructor means the class is only used through its static members.
		/// </summary>
		Entertainer()
		{
		}

		public static void ShowActivityIndicator(IEntertainerPage page, bool show) => ShowActivityIndicator(page.Indicator, show);

		/// <summary>
		/// Precondition: the indicator's direct parent must be a StackLayout. Any other parent
		/// makes the cast throw InvalidCastException, and a null parent throws
		/// NullReferenceException at the visibility assignment. That StackLayout may sit in an
		/// AbsoluteLayout, which then brings it to the front or sends it to the back; with any
		/// other parent the z-order is left untouched.
		/// </summary>
		public static void ShowActivityIndicator(ActivityIndicator indicator, bool show)
		{
			var layout = (StackLayout)indicator.Parent;	// [ActivityIndicator, Label]
			var absLayout = layout.Parent as AbsoluteLayout;
			// The chained assignment keeps IsRunning and the layout's visibility equal, and
			// IsRunning is what Entertain's timer polls to decide whether to keep going.
			layout.IsVisible = indicator.IsRunning = show;
			if (show)
			{
				// Raising the layout to the top of the AbsoluteLayout lets the overlay cover the
				// page's other children while shown.
				absLayout?.RaiseChild(layout);
				// Without a Label in the layout the indicator still spins, but no texts are shown
				// and no timer is started.
				var label = FindLabel(layout);
				if (label != null)
				{
					Entertain(label, indicator);
				}
			}
			else
			{
				// Lowering puts the hidden overlay beneath the other children again; the timer is
				// not touched here and ends on its next tick, when it sees IsRunning is false.
				absLayout?.LowerChild(layout);
			}
		}

		/// <summary>
		/// Depth-first search in child order that returns the first Label found and descends only
		/// into nested StackLayouts, so labels inside other containers such as a Grid are not
		/// found. It returns null when none exists, e.g. for an empty layout.
		/// </summary>
		static Label FindLabel(StackLayout stackLayout)
		{
			foreach (var view in stackLayout.Children)
			{
				if (view is Label)
				{
					return (Label)view;
				}
				if (view is StackLayout)
				{
					var label = FindLabel((StackLayout)view);
					if (label != null)
					{
						return label;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Works with a countdown measured in timer ticks. The label is blanked first, then ten
		/// ticks (about ten seconds at a one-second interval) pass before the first text appears,
		/// so short waits never show one.
		/// </summary>
		static void Entertain(Label smartAlek, ActivityIndicator indicator)
		{
			// Each call gets its own Random, and indices are drawn independently, so the same text
			// can appear twice in a row.
			Random displayIndex = new Random();

			// This reads CurrentCulture, the formatting culture, not CurrentUICulture. Cultures
			// such as de-AT give "de" and get the German list; every other language gets the
			// English one.
			string twoLetterLangCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			// Ordinal comparison keeps the prefix check independent of culture-specific string
			// rules.
			string[] display = twoLetterLangCode.StartsWith("de", StringComparison.Ordinal) ? historyChannel_de : historyChannel_en;

			double showNextDisplay = 10; // have mercy!
			smartAlek.Text = "";

			// A newer start takes over the indicator, and older timers end on their next tick.
			object token = new object();
			timerTokens.Remove(indicator);
			timerTokens.Add(indicator, token);

			// The callback's return value decides whether the timer fires again; returning false
			// ends it, which is how stopping the indicator stops the rotation.
			Device.StartTimer(TimeSpan.FromSeconds(timerInterval), () =>
			{
				object current;
				if (!timerTokens.TryGetValue(indicator, out current) || current != token)
				{
					return false;
				}
				// Decrementing before the check means a countdown of 1 expires on the very next
				// tick.
				showNextDisplay--;
				if (showNextDisplay <= 0)
				{
					// Next(0, Length) yields 0 through Length - 1, so every entry can be chosen
					// and the index never runs past the end.
					smartAlek.Text = display[displayIndex.Next(0, display.Length)];
					// A text stays 5 ticks plus one tick per ten characters. A 120-character entry
					// gives 5 + 12 = 17 ticks. A 125-character entry gives 17.5, and since the
					// counter drops by one per tick it reaches -0.5 only after 18 ticks.
					showNextDisplay = 5 + smartAlek.Text.Length / 10.0;
				}

				// IsRunning is read after the update, so the tick on which the indicator has just
				// stopped may still swap the text once before the timer ends.
				return indicator.IsRunning;
			});
		}
	}
}
