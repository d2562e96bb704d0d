/*
 * Shows the current book's random number table as a modal grid of buttons and returns the value of
 * the first pressed cell through a TaskCompletionSource. The constructor picks the table by book,
 * then fills a grid with one button per cell. When values are hidden, each button shows an
 * asterisk and carries a value drawn without replacement from the table, so the hidden grid is a
 * shuffle of the same numbers. A shared flag lets only the first click count. That click reveals
 * the value, pauses, completes the task and pops the modal page.
 */
using System.Threading.Tasks;
using LoneWolf.Droid.BL.SpecialSections;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class RandomNumberPage : ContentPage
    {
        /// <summary>
        /// Set by the first click on any cell, so later clicks are ignored, including clicks that
        /// arrive during the 700 ms pause.
        /// </summary>
        bool _numberSelected;
        public RandomNumberPage(TaskCompletionSource<int> taskCompletionSource)
        {
            Title = " Random Number Table";

            // Create padding
            Padding = new Thickness(20, 20, 20, 20);

            var tableGrid = new Grid() { ColumnSpacing = 0, RowSpacing = 0, Padding = 0 };

            var randomNumberTable = GetRandomNumberTable();
            FillTableGrid(taskCompletionSource, randomNumberTable, tableGrid, App.HideRandomNumberTableValues);

            Content = tableGrid;
        }

        void FillTableGrid(TaskCompletionSource<int> taskCompletionSource, int[,] randomNumberTable, Grid tableGrid, bool areNumbersHidden)
        {
            //Store data in a 1D array
            int[] randomNumberTableArray = new int[randomNumberTable.GetLength(0) * randomNumberTable.GetLength(1)];
            // BlockCopy copies the 2D array in row-major order and counts in bytes, hence the
            // sizeof(int) factor: a 10x10 table is 100 ints, or 400 bytes.
            System.Buffer.BlockCopy(randomNumberTable, 0, randomNumberTableArray, 0, randomNumberTableArray.Length * sizeof(int));
            var randomNumberTableList = new System.Collections.Generic.List<int>(randomNumberTableArray);

            var rand = new System.Random();
            for (var xpos = 0; xpos < randomNumberTable.GetLength(0); xpos++)
            {
                for (var ypos = 0; ypos < randomNumberTable.GetLength(1); ypos++)
                {
                    // Drawing and removing a random remaining value uses each table value exactly
                    // once; when numbers are shown the draw still happens, but the button takes
                    // its value from the table cell instead.
                    var listpos = rand.Next(randomNumberTableList.Count);
                    var randomSelection = randomNumberTableList[listpos];
                    randomNumberTableList.RemoveAt(listpos);

                    var buttonText = areNumbersHidden ? "*" : randomNumberTable[xpos, ypos].ToString();
                    var buttonValue = areNumbersHidden ? randomSelection : randomNumberTable[xpos, ypos];

                    TableButton tableButton = new TableButton()
                    {
                        Text = buttonText,
                        FontSize = 21,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Value = buttonValue
                    };

                    // Grid.Children.Add takes the column before the row, so the table's first
                    // index is the grid row.
                    tableGrid.Children.Add(tableButton, ypos, xpos);

                    tableButton.Clicked += async (sender, e) =>
                    {
                        if (_numberSelected) return;
                        _numberSelected = true;

                        var button = (TableButton)sender;
                        button.IsEnabled = false;
                        button.Text = button.Value.ToString();

                        // The pause keeps the revealed number on screen before the result is set
                        // and the page closes.
                        await Task.Delay(700);
                        taskCompletionSource.TrySetResult(button.Value);

                        await this.Navigation.PopModalAsync();
                    };
                }
            }
        }

        static int[,] GetRandomNumberTable()
        {
            // A missing character, or a book number outside 2 to 8, falls back to the book 1
            // table.
            return App.CurrentCharacter?.CurrentBook switch
            {
                2 => SpecialSectionsBook2.RandomNumberTable,
                3 => SpecialSectionsBook3.RandomNumberTable,
                4 => SpecialSectionsBook4.RandomNumberTable,
                5 => SpecialSectionsBook5.RandomNumberTable,
                6 => SpecialSectionsBook6.RandomNumberTable,
                7 => SpecialSectionsBook7.RandomNumberTable,
                8 => SpecialSectionsBook8.RandomNumberTable,
                _ => SpecialSectionsBook1.RandomNumberTable,
            };
        }

        /// <summary>
        /// With back trapped, a cell click is the only way this page closes and completes the
        /// caller's task.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Trap hardware back button and do nothing.
            return true;
        }
    }
}
