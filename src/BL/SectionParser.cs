/*
 * Turns the HTML body of one book section into Xamarin.Forms controls on a SectionPage: a shared
 * text label, plus buttons for meals, ENDURANCE changes, random-number picks, fights and
 * next-section choices. The constructor picks a per-book ISpecialSections object from the
 * character's current book. ParseSection first asks that object for a public method named after
 * the section number and hands the nodes to it by reflection; otherwise it walks the p and ul
 * nodes itself. During the walk it sets flags on the SectionPage that later nodes read, so node
 * order changes which buttons start enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using HtmlAgilityPack;
using LoneWolf.Droid.BL.SpecialSections;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.UIL.Pages;
using Xamarin.Forms;

namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// Each per-book special-sections object receives this parser in its constructor, so it can
    /// call back into CreateSpecialSection, CreateRandomNumberButton and the other public helpers.
    /// </summary>
    public class SectionParser
    {
        /// <summary>
        /// The page whose flags, character, toolbar buttons and NextSectionButtons list are read
        /// and changed while a section is parsed.
        /// </summary>
        private SectionPage SectionPage { get; }
        /// <summary>
        /// Set by the constructor for books 1 to 9; for any other book number it stays null unless
        /// it is assigned from outside.
        /// </summary>
        public ISpecialSections SpecialSections { get; set; }

        public SectionParser(SectionPage sectionPage)
        {
            this.SectionPage = sectionPage;
            // Each per-book object gets both the page and this parser.
            switch (this.SectionPage.Character.CurrentBook)
            {
                case 1:
                    this.SpecialSections = new SpecialSectionsBook1(sectionPage, this);
                    break;
                case 2:
                    this.SpecialSections = new SpecialSectionsBook2(sectionPage, this);
                    break;
                case 3:
                    this.SpecialSections = new SpecialSectionsBook3(sectionPage, this);
                    break;
                case 4:
                    this.SpecialSections = new SpecialSectionsBook4(sectionPage, this);
                    break;
                case 5:
                    this.SpecialSections = new SpecialSectionsBook5(sectionPage, this);
                    break;
                case 6:
                    this.SpecialSections = new SpecialSectionsBook6(sectionPage, this);
                    break;
                case 7:
                    this.SpecialSections = new SpecialSectionsBook7(sectionPage, this);
                    break;
                case 8:
                    this.SpecialSections = new SpecialSectionsBook8(sectionPage, this);
                    break;
                case 9:
                    this.SpecialSections = new SpecialSectionsBook9(sectionPage, this);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Returns a new label on every call; ClassId "SectionText" tags it, and the section's text
        /// is collected into this one label.
        /// </summary>
        public Label GetSectionTextLabel()
        {
            return new Label { FontSize = App.SectionFontSize, FontFamily = App.FontFamily, ClassId = "SectionText" };
        }

        /// <summary>
        /// Builds the controls for sectionNumber from mainText into sectionArea, or delegates the
        /// whole section to a matching special-section method.
        /// </summary>
        public void ParseSection(int sectionNumber, HtmlNode mainText, StackLayout sectionArea)
        {
            var sectionText = GetSectionTextLabel();
            // For section 42 this looks up "ParseSection42". Only public instance methods count,
            // so a static or non-public method of that name is not found and the generic parsing
            // runs instead.
            var mi = this.SpecialSections.GetType().GetMethod($"ParseSection{sectionNumber}", BindingFlags.Instance | BindingFlags.Public);
            // Descendants yields nodes in document order, so i in the loop below can be used as an
            // index into this list for neighbouring paragraphs.
            var sectionNodes = mainText.Descendants().Where(d => d.Name == "p" || d.Name == "ul").ToList();
            //checking for special sections
            if (mi != null)
            {
                this.ParseSpecialSection(mi, sectionNodes, sectionArea);
            }
            else
            {
                // i counts every visited node, lists included. It chooses whether a leading
                // newline is added and locates the next paragraph (combat) or the previous one
                // (gold payment).
                var i = 0;

                foreach (var node in sectionNodes)
                {
                    //for main text
                    if (node.Name == "ul")
                    {
                        // List items join the same label; a ul node makes no buttons and skips the
                        // adding of controls at the end of the loop.
                        AddListElementsToSectionText(node, sectionText);
                        i++;
                        continue;

                    }

                    // Reset for each node, so only the buttons this paragraph created are added
                    // after it.
                    LoseEnduranceButton loseEnduranceButton = null;
                    Button mealButton = null;
                    RandomNumberButton randomButton = null;
                    RestoreEnduranceButton restoreButton = null;
                    FightButton fightButton = null;

                    // Only the first sup element is taken out of the tree, before InnerText is
                    // read, so its text never reaches the label or the regex checks.
                    var supNodes = node.Descendants("sup").ToList();
                    if (supNodes.Count != 0)
                    {
                        supNodes.ElementAt(0).Remove();
                    }

                    // Entities are decoded before matching, so the patterns below work on plain
                    // characters.
                    var text = HttpUtility.HtmlDecode(node.InnerText).Trim();

                    // A paragraph without attributes is scanned for game effects. The chain is
                    // else-if, so only the first matching rule applies: a paragraph that mentions
                    // both a Meal and restoring ENDURANCE gets only the meal button.
                    if (node.Attributes.Count == 0)
                    {
                        // Eating a meal blocks the next-section buttons until MealClicked is
                        // handled.
                        if (Regex.Match(text, "eat a Meal").Success)
                        {
                            this.SectionPage.CanClickNext = false;
                            this.SectionPage.IsMealSection = true;
                            mealButton = new ButtonWithPadding { Text = "EAT A MEAL" };
                            mealButton.Clicked += this.SectionPage.MealClicked;
                        }
                        else if (Regex.Match(text, "restore [0-9]{1,2} ENDURANCE").Success)
                        {
                            var match = Regex.Match(text, "restore [0-9]{1,2} ENDURANCE");
                            // "restore 3 ENDURANCE" splits on spaces into restore, 3, ENDURANCE,
                            // so the amount is 3 and the caption "RESTORE 3 ENDURANCE". Unlike the
                            // other effects, restoring does not clear CanClickNext.
                            restoreButton = new RestoreEnduranceButton(int.Parse(match.Value.Split(' ')[1]))
                            {
                                Text = match.Value.ToUpper()
                            };
                            restoreButton.Clicked += this.SectionPage.RestoreEnduranceClicked;

                        }
                        else if (Regex.Match(text, "lose [0-9]{1,2} ENDURANCE").Success && !this.SectionPage.IsLoseEnduranceSection)
                        {
                            this.SectionPage.CanClickNext = false;
                            this.SectionPage.IsLoseEnduranceSection = true;
                            var match = Regex.Match(text, "lose [0-9]{1,2} ENDURANCE");
                            loseEnduranceButton = new LoseEnduranceButton(int.Parse(match.Value.Split(' ')[1]))
                            {
                                Text = match.Value.ToUpper()
                            };
                            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;

                        }
                        else if (Regex.Match(text, "costs you [0-9]{1,2} ENDURANCE").Success && !this.SectionPage.IsLoseEnduranceSection)
                        {
                            this.SectionPage.CanClickNext = false;
                            this.SectionPage.IsLoseEnduranceSection = true;
                            // "costs you 2 ENDURANCE" puts the number at index 2 of the split,
                            // giving 2 and a caption of "LOSE 2 ENDURANCE".
                            var pointsToLose = int.Parse(Regex.Match(text, "costs you [0-9]{1,2} ENDURANCE").Value.Split(' ')[2]);
                            loseEnduranceButton = new LoseEnduranceButton(pointsToLose) { Text = $"LOSE {pointsToLose} ENDURANCE" };
                            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;

                        }
                        else if (Regex.Match(text, "you of [0-9]{1,2} ENDURANCE").Success && !this.SectionPage.IsLoseEnduranceSection)
                        {
                            this.SectionPage.IsLoseEnduranceSection = true;
                            var match = Regex.Match(text, "you of [0-9]{1,2} ENDURANCE");
                            // With KaiScreen active the drain is cut to 1, whatever number the
                            // text gives.
                            var pointsToLose = this.SectionPage.Character.HasActiveDiscipline(Disciplines.KaiScreen) ? 1 : int.Parse(match.Value.Split(' ')[2]);
                            loseEnduranceButton = new LoseEnduranceButton(pointsToLose) { Text = $"LOSE {pointsToLose} ENDURANCE", IsEyeOfAgarashDrain = true };
                            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;
                            // The button is stored on the page, not only added to the layout, and
                            // IsEyeOfAgarashDrain marks it as this kind of loss.
                            this.SectionPage.LoseEnduranceButton = loseEnduranceButton;
                            // If an earlier node already blocked next, this button starts
                            // disabled. Otherwise it becomes the blocking action itself. The fight
                            // branch follows the same pattern.
                            if (this.SectionPage.CanClickNext)
                            {
                                this.SectionPage.CanClickNext = false;
                            }
                            else
                            {
                                loseEnduranceButton.IsEnabled = false;
                            }
                        }
                        else if (Regex.Match(text, "Random Number Table").Success)
                        {
                            this.SectionPage.IsRandomSection = true;
                            this.SectionPage.CanClickNext = false;
                            // Bonuses and penalties are read from the same paragraph by
                            // ParseBonuses before the caption is set.
                            randomButton = CreateRandomNumberButton(text);
                            randomButton.Text = "PICK A NUMBER";
                            randomButton.Clicked += this.SectionPage.RandomClicked;
                            // The pick stays disabled while an ENDURANCE loss from an earlier
                            // paragraph is pending.
                            randomButton.IsEnabled = !this.SectionPage.IsLoseEnduranceSection;

                            // IsZeroTen is set only when the literal text "0 = 10" appears in the
                            // paragraph.
                            if (Regex.Match(text, "0 = 10").Success)
                            {
                                randomButton.IsZeroTen = true;
                            }

                            this.SectionPage.RandomNumberButton = randomButton;
                        }
                        // The first node gets no leading newline. Later paragraphs get one, and
                        // with the trailing "\n" they end up separated by a blank line.
                        sectionText.Text = sectionText.Text + (i == 0 ? "" : "\n") + text + "\n";

                    }
                    else
                    {
                        // Paragraphs that have attributes are sorted by their class value.
                        if (node.Attributes["class"].Value == "deadend")
                        {
                            // A dead end disables the action chart and backpack buttons and sets
                            // the character's current ENDURANCE to 0.
                            sectionText.Text = sectionText.Text + "\n" + text + "\n";
                            this.SectionPage.ActionChartButton.IsEnabled = false;
                            this.SectionPage.BackpackButton.IsEnabled = false;
                            this.SectionPage.Character.EnduranceCurrent = 0;

                        }
                        else if (node.Attributes["class"].Value == "combat")
                        {
                            this.SectionPage.IsFightSection = true;
                            // For "Giak: COMBAT SKILL 13   ENDURANCE 10" the name is "Giak".
                            // Splitting the rest on whitespace gives an empty first entry from the
                            // leading space, then COMBAT, SKILL, 13, ENDURANCE, 10, so words[3] is
                            // 13 and words[5] is 10.
                            var split = Regex.Split(text, ":");
                            var words = Regex.Split(split[1], @"\s+");
                            sectionText.Text = sectionText.Text + "\n" + text + "\n";

                            fightButton = new FightButton(split[0], int.Parse(words[3]), int.Parse(words[5]), sectionNumber, 0);
                            // The paragraph right after the combat line (index i + 1) is checked
                            // for immunity wording, so a combat paragraph needs a node after it.
                            this.ParseFight(HttpUtility.HtmlDecode(sectionNodes.ElementAt(i + 1).InnerText).Trim(), fightButton);


                            if (this.SectionPage.CanClickNext)
                            {
                                this.SectionPage.CanClickNext = false;
                            }
                            else
                            {
                                fightButton.IsEnabled = false;
                            }
                            fightButton.Clicked += this.SectionPage.Fight_Clicked;
                            this.SectionPage.FightButton = fightButton;
                            this.SectionPage.IsFightSection = true;

                        }

                        // This is a separate if rather than an else-if, so choice paragraphs are
                        // handled here whichever branch above ran.
                        if (node.Attributes["class"].Value == "choice")
                        {
                            // The target is the href of the last anchor inside the paragraph.
                            string nextSection = node.Descendants().Last(x => x.Name == "a").Attributes["href"].Value;
                            NextSectionButton button;
                            // Fallback choices ("neither", "none", "do not") depend on the first
                            // next-section button already added.
                            if (Regex.IsMatch(text, "If you possess neither", RegexOptions.IgnoreCase)
                                || Regex.IsMatch(text, "If you have neither", RegexOptions.IgnoreCase)
                                || Regex.IsMatch(text, "If you possess none", RegexOptions.IgnoreCase)
                                || Regex.IsMatch(text, "If you do not", RegexOptions.IgnoreCase))
                            {
                                // The fallback starts disabled, and MustChooseDiscipline is
                                // cleared, only when the first button's condition is met and its
                                // text has no "wish to". Texts with "choose not" or "you can fix"
                                // always keep a plain button. NextSectionButtons must already hold
                                // one button at this point.
                                if (!Regex.IsMatch(text, "choose not")
                                    && !Regex.IsMatch(text, "you can fix", RegexOptions.IgnoreCase)
                                    && this.SectionPage.NextSectionButtons[0].SecondEnabledState
                                    && !this.SectionPage.NextSectionButtons[0].Text.Contains("wish to", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    button = new NextSectionButton(nextSection) { SecondEnabledState = false };
                                    this.SectionPage.MustChooseDiscipline = false;
                                }
                                else
                                {
                                    button = new NextSectionButton(nextSection);
                                }
                            }
                            else
                            {
                                // Paying choices are matched on "wish to pay" or "decide to give",
                                // excluding "not wish to pay" and "wish to pay a visit". The
                                // paragraph before this one (index i - 1) is passed along in case
                                // the amount is written there.
                                if ((Regex.IsMatch(text, "wish to pay", RegexOptions.IgnoreCase)
                                    || Regex.IsMatch(text, "decide to give", RegexOptions.IgnoreCase))
                                    && !Regex.IsMatch(text, "not wish to pay", RegexOptions.IgnoreCase)
                                    && !Regex.IsMatch(text, "wish to pay a visit", RegexOptions.IgnoreCase))
                                {
                                    button = ParseGoldPayment(text, nextSection, HttpUtility.HtmlDecode(sectionNodes.ElementAt(i - 1).InnerText).Trim());
                                }
                                else if (Regex.IsMatch(text, "If you possess", RegexOptions.IgnoreCase)
                                    || Regex.IsMatch(text, "If your possess", RegexOptions.IgnoreCase)
                                    || Regex.IsMatch(text, "If you have a", RegexOptions.IgnoreCase)
                                    || Regex.IsMatch(text, "If you have the", RegexOptions.IgnoreCase))
                                {
                                    // Possession wording, including the "If your possess"
                                    // spelling, is checked against disciplines or a bow by
                                    // ParseConditionalChoice.
                                    button = this.ParseConditionalChoice(text, nextSection);
                                }
                                else
                                {
                                    button = new NextSectionButton(nextSection);
                                }
                            }
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                //resize text field to fit all the text
                                if (text.Length >= 30)
                                {
                                    // Integer division: a 75-character choice gives 75 / 30 = 2,
                                    // so the height is 60. Text shorter than 30 characters keeps
                                    // the default height.
                                    button.HeightRequest = (text.Length / 30) * 30;
                                }
                            }

                            button.Text = text.Trim().ToUpper();
                            // While CanClickNext is false every choice starts disabled. Otherwise
                            // the button's own SecondEnabledState decides.
                            button.IsEnabled = this.SectionPage.CanClickNext ? button.SecondEnabledState : this.SectionPage.CanClickNext;
                            // The choice button is added as soon as it is built, so it comes
                            // before the label and effect buttons added below for this node.
                            sectionArea.Children.Add(button);
                            button.Clicked += this.SectionPage.NextSectionClicked;
                            this.SectionPage.NextSectionButtons.Add(button);
                        }
                    }

                    // The label is followed by the effect buttons in a fixed order: lose
                    // endurance, meal, random, restore, fight.
                    sectionArea.Children.Add(sectionText);
                    if (loseEnduranceButton != null)
                    {
                        sectionArea.Children.Add(loseEnduranceButton);
                    }
                    if (mealButton != null)
                    {
                        sectionArea.Children.Add(mealButton);
                    }
                    if (randomButton != null)
                    {
                        sectionArea.Children.Add(randomButton);
                    }
                    if (restoreButton != null)
                    {
                        sectionArea.Children.Add(restoreButton);
                    }
                    if (fightButton != null)
                    {
                        sectionArea.Children.Add(fightButton);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Splits the paragraph on periods and fills the button's modifiers from each non-empty
        /// sentence, using the first of four rules that matches.
        /// </summary>
        private void ParseBonuses(string text, RandomNumberButton button)
        {
            foreach (var sentence in text.Split('.').Where(s => !string.IsNullOrEmpty(s)))
            {
                if (Regex.IsMatch(sentence, "ENDURANCE score", RegexOptions.IgnoreCase)
                    || Regex.IsMatch(sentence, "ENDURANCE points score", RegexOptions.IgnoreCase))
                {
                    // The ENDURANCE rule needs exactly two numbers, a threshold and a change. Any
                    // other count returns at once, so no later sentence is parsed.
                    var enduranceMatches = Regex.Matches(sentence, "[0-9]{1,2}");
                    if (enduranceMatches.Count != 2)
                    {
                        return;
                    }
                    button.IsRandomEndurance = true;
                    int.TryParse(enduranceMatches[0].Value, out int score);
                    var higher = Regex.IsMatch(sentence, "higher", RegexOptions.IgnoreCase);
                    int.TryParse(enduranceMatches[1].Value, out int change);
                    var deduct = Regex.IsMatch(sentence, "deduct", RegexOptions.IgnoreCase);
                    // "If your ENDURANCE score is 10 or higher, add 2" gives EndHighValue 10 and
                    // EndHighChange 2. A sentence that says "deduct 3" and has no "higher" gives
                    // EndLowChange -3.
                    change *= deduct ? -1 : 1;
                    if (higher)
                    {
                        button.EndHighValue = score;
                        button.EndHighChange = change;
                    }
                    else
                    {
                        button.EndLowValue = score;
                        button.EndLowChange = change;
                    }
                }
                else if (Regex.IsMatch(sentence, "For every level of Kai rank", RegexOptions.IgnoreCase))
                {
                    // FirstOrDefault takes the first level whose string value appears in the
                    // sentence, and falls back to the enum's default value when none does.
                    var mastery = Enum.GetValues(typeof(KaiMasteryLevels)).Cast<KaiMasteryLevels>()
                    .FirstOrDefault(l => Regex.IsMatch(sentence, EnumUtils.StringValueOf(l), RegexOptions.IgnoreCase));
                    // The bonus is the character's level minus the named level, as integers: 5
                    // against 3 gives 2. A negative difference is clamped to 0.
                    var change = (int)this.SectionPage.Character.KaiMasteryLevel - (int)mastery;
                    button.AdditionalModifiers = change < 0 ? 0 : change;
                }
                else if (Regex.IsMatch(sentence, "If you have attained the rank", RegexOptions.IgnoreCase))
                {
                    var mastery = Enum.GetValues(typeof(KaiMasteryLevels)).Cast<KaiMasteryLevels>()
                    .FirstOrDefault(l => Regex.IsMatch(sentence, EnumUtils.StringValueOf(l), RegexOptions.IgnoreCase));
                    // The first one- or two-digit number is the bonus, granted only when the
                    // character's level is at least the named one. TryParse leaves 0 if there is
                    // no number.
                    int.TryParse(Regex.Match(sentence, "[0-9]{1,2}").Value, out int bonus);
                    button.AdditionalModifiers = this.SectionPage.Character.KaiMasteryLevel >= mastery ? bonus : 0;
                }
                else
                {
                    var disciplines = Enum.GetValues(typeof(Disciplines)).Cast<Disciplines>();
                    // Every discipline whose string value appears is added, and the list builds up
                    // across sentences of the same paragraph.
                    button.Disciplines.AddRange(disciplines.Where(d => Regex.IsMatch(sentence, EnumUtils.StringValueOf(d), RegexOptions.IgnoreCase)));
                    if (button.Disciplines.Count > 0)
                    {
                        int.TryParse(Regex.Match(sentence, "[0-9]{1,2}").Value, out int bonus);
                        // The "and" and "or" checks look at the whole paragraph text, not the
                        // sentence, and are skipped whenever "bow" appears anywhere in it.
                        if (Regex.IsMatch(text, @"\band\b") && !Regex.IsMatch(text, "bow", RegexOptions.IgnoreCase))
                        {
                            //double discipline bonus AND
                            button.DoubleDisciplineBonusAnd = bonus;
                        }
                        else if (Regex.IsMatch(text, @"\bor\b") && !Regex.IsMatch(text, "bow", RegexOptions.IgnoreCase))
                        {
                            //double discipline bonus OR
                            button.DoubleDisciplineBonusOr = bonus;
                        }
                        else
                        {
                            // A single-discipline bonus is recorded in a list, one entry per
                            // matching sentence.
                            button.DisciplineBonuses.Add(bonus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a random-number button whose modifiers come only from ParseBonuses. The caller
        /// sets its caption and click handler.
        /// </summary>
        public RandomNumberButton CreateRandomNumberButton(string p)
        {
            var button = new RandomNumberButton();

            this.ParseBonuses(p, button);

            return button;
        }

        /// <summary>
        /// Returns a next-section button whose SecondEnabledState says whether the character meets
        /// the condition named in p.
        /// </summary>
        public NextSectionButton ParseConditionalChoice(string p, string nextSection)
        {
            var button = new NextSectionButton(nextSection);


            var disciplines = Enum.GetValues(typeof(Disciplines)).Cast<Disciplines>();
            var disciplinesMet = disciplines.Where(d => Regex.IsMatch(p, EnumUtils.StringValueOf(d), RegexOptions.IgnoreCase)).ToList();

            bool enableButton = false;
            // With two or more disciplines named, only the first two in enum order are checked:
            // either one if the text has the word "or" (any case), otherwise both.
            if (disciplinesMet.Count > 1)
            {
                if (Regex.IsMatch(p, @"\bor\b", RegexOptions.IgnoreCase))
                {
                    if (this.SectionPage.Character.HasActiveDiscipline(disciplinesMet.ElementAt(0)) || this.SectionPage.Character.HasActiveDiscipline(disciplinesMet.ElementAt(1)))
                    {
                        enableButton = true;
                    }
                }
                else
                {
                    if (this.SectionPage.Character.HasActiveDiscipline(disciplinesMet.ElementAt(0)) && this.SectionPage.Character.HasActiveDiscipline(disciplinesMet.ElementAt(1)))
                    {
                        enableButton = true;
                    }
                }


            }
            else if (disciplinesMet.Count != 0)
            {
                if (this.SectionPage.Character.HasActiveDiscipline(disciplinesMet.ElementAt(0)))
                {
                    enableButton = true;
                    // A rank requirement can override the discipline check. "Kai Master Superior"
                    // is mapped to KaiGrandMasterSuperior; any other rank is parsed from the text.
                    if (Regex.IsMatch(p, "the rank of", RegexOptions.IgnoreCase))
                    {
                        KaiMasteryLevels level;
                        if (p.Contains("Kai Master Superior", StringComparison.CurrentCultureIgnoreCase))
                        {
                            level = KaiMasteryLevels.KaiGrandMasterSuperior;
                        }
                        else
                        {
                            level = EnumUtils.ParseKaiMasteryLevel(p);
                        }
                        enableButton = this.SectionPage.Character.KaiMasteryLevel >= level;
                    }
                }
            }
            else
            {

                // With no discipline named, only a bow is checked: the character needs an
                // unconfiscated bow item and a nonzero arrow count. UseArrow is set even when the
                // button stays disabled.
                if (Regex.IsMatch(p.ToLower(), "bow"))
                {
                    enableButton = this.SectionPage.Character.Items.Exists(it => it.IsBow() && !it.IsConfiscated) && this.SectionPage.Character.Arrows != 0;
                    button.UseArrow = true;
                }

            }

            button.SecondEnabledState = enableButton;

            return button;
        }

        /// <summary>
        /// Reads the price from the choice text, or else from the paragraph before it, and enables
        /// the button when the character has at least that many Gold Crowns.
        /// </summary>
        public NextSectionButton ParseGoldPayment(string p, string nextSection, string previousP)
        {
            var enableButton = false;
            int goldCrownAmt;
            if (Regex.IsMatch(p, "[0-9]{1,2} Gold Crown", RegexOptions.IgnoreCase))
            {
                // "pay 10 Gold Crowns" matches "10 Gold Crown", so the price is 10. In the
                // previous paragraph the match is case-sensitive.
                goldCrownAmt = int.Parse(Regex.Match(p, "[0-9]{1,2} Gold Crown", RegexOptions.IgnoreCase).Value.Split(' ')[0]);
            }
            else
            {
                goldCrownAmt = int.Parse(Regex.Match(previousP, "[0-9]{1,2} Gold Crown").Value.Split(' ')[0]);
            }
            if (this.SectionPage.Character.GoldCrowns >= goldCrownAmt)
            {
                enableButton = true;
            }
            return new NextSectionButton(nextSection)
            {
                SecondEnabledState = enableButton,
                GoldToPay = goldCrownAmt,
                CanPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, goldCrownAmt, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns })
            };
        }

        /// <summary>
        /// Sets immunity flags on the fight button from the paragraph after the combat line; with
        /// no matching wording the flags are left untouched.
        /// </summary>
        public void ParseFight(string p, FightButton fb)
        {
            if (Regex.IsMatch(p, @"immune to Mindblast", RegexOptions.IgnoreCase)
                || Regex.IsMatch(p, @"except Kai-surge", RegexOptions.IgnoreCase))
            {
                // "immune to Mindblast" or "except Kai-surge" gives Mindblast immunity with
                // Kai-surge explicitly allowed, and returns before the broader "immune to all"
                // check.
                fb.MindblastImmune = true;
                fb.KaiSurgeImmune = false;
                return;
            }
            if (Regex.IsMatch(p, @"immune to all", RegexOptions.IgnoreCase))
            {
                fb.MindblastImmune = true;
                fb.KaiSurgeImmune = true;
            }

        }

        //this section is for sections with special parsing, such as random bonus sections
        public void ParseSpecialSection(MethodInfo methodInfo, IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            // The special method must accept exactly two arguments: the node list and the layout.
            // An exception inside it reaches the caller wrapped in a TargetInvocationException.
            methodInfo.Invoke(this.SpecialSections, new object[] { sectionNodes, sectionArea });
        }

        /// <summary>
        /// Simpler walk for special sections. Non-choice nodes go into one label. Choice nodes
        /// become unconditional next-section buttons appended to the page's list. Nothing is added
        /// to the layout until the walk ends.
        /// </summary>
        public int CreateSpecialSection(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea, List<bool> nsbsEnabled)
        {
            var sectionText = this.GetSectionTextLabel();

            int i = 0;
            foreach (var node in sectionNodes)
            {
                if (node.Name == "ul")
                {
                    AddListElementsToSectionText(node, sectionText);
                    i++;
                    continue;
                }
                var supNodes = node.Descendants("sup").ToList();
                if (supNodes.Count != 0)
                {
                    supNodes.ElementAt(0).Remove();
                }

                var text = HttpUtility.HtmlDecode(node.InnerText).Trim();
                // Unlike ParseSection, this checks that a class attribute exists before reading
                // its value.
                if (node.Attributes["class"] != null && node.Attributes["class"].Value == "choice")
                {
                    var button = new NextSectionButton(node.Descendants().Last(x => x.Name == "a").Attributes["href"].Value);
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        //resize text field to fit all the text
                        if (text.Length >= 30)
                        {
                            button.HeightRequest = (text.Length / 30) * 30;
                        }
                    }
                    button.Text = text.ToUpper();
                    button.Clicked += this.SectionPage.NextSectionClicked;
                    this.SectionPage.NextSectionButtons.Add(button);
                }
                else
                {
                    sectionText.Text = sectionText.Text + (i == 0 ? "" : "\n") + text + "\n";
                }

                i++;
            }

            // The label is added once, before any of the buttons.
            sectionArea.Children.Add(sectionText);

            i = 0;
            // Every button in the page's list is added, including any added before this call. Each
            // gets its enabled state from nsbsEnabled at the same index, so that list needs at
            // least as many entries as buttons.
            foreach (var nsb in this.SectionPage.NextSectionButtons)
            {
                sectionArea.Children.Add(nsb);
                nsb.IsEnabled = nsbsEnabled.ElementAt(i);
                i++;

            }

            // Returns where the label sits in the layout, so the caller can place its own controls
            // relative to it.
            return sectionArea.Children.IndexOf(sectionText);
        }

        /// <summary>
        /// Appends each li of the list as a bullet line to the label.
        /// </summary>
        private static void AddListElementsToSectionText(HtmlNode node, Label sectionText)
        {
            var i = 0;
            foreach (var li in node.Descendants("li"))
            {
                // The newline goes only before the first item, so two items a and b append "\n • a
                // \n • b \n".
                sectionText.Text = sectionText.Text + (i != 0 ? "" : "\n") + " • " + HttpUtility.HtmlDecode(li.InnerText).Trim() + " \n";
                i++;
            }
        }
    }
}
