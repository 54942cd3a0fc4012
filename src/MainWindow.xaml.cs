/*
 * Overlays a grid of clickable circles on a test image and tallies which ones the user marks. The
 * constructor passes three coordinate tables to loadItemButtons, which builds one itembutton per
 * row, places it on cvTest and wires its mouse handlers. Each click toggles that item's itemFound
 * flag and background, and updates one of the shared counters. showAnalysis then writes those
 * counters and a mean CoC into the labels, colouring them by thresholds chosen by testName. The
 * counters are only correct while they stay in step with the itemFound flags, so every change to a
 * flag goes through the change*Status methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SNT_single_and_dual
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //------------ GLOBAL VARIABLES -------------------
        private string imagepath;
        /// <summary>
        /// Picks the threshold set showAnalysis uses for the mean CoC colour; only "single" and
        /// "dual" are handled.
        /// </summary>
        private string testName;

        /// <summary>
        /// Of these lists only targetButtons is read later: showAnalysis sums CoC over its found
        /// items, and the check/uncheck buttons walk it.
        /// </summary>
        private List<itembutton> targetButtons = new List<itembutton>();
        private List<itembutton> falseTargetButtons = new List<itembutton>();
        private List<itembutton> distractorButtons = new List<itembutton>();

        //--- Anzahl im linken / rechten Feld
        private int leftOmissions = 20;
        /// <summary>
        /// The starting values of 20 match the target table: tested against xPosPerc &lt; 50,
        /// exactly 20 targets fall on the left and 20 on the right. Each count therefore equals the
        /// unmarked targets on its side, provided the table keeps that split.
        /// </summary>
        private int rightOmissions = 20;
        /// <summary>
        /// Running counts of marked items, raised and lowered by each toggle.
        /// </summary>
        private int markedFalseTargets = 0;
        private int markedDistractors = 0;

        public MainWindow()
        {
            // Must run before anything else so that cvTest, iTest and the result labels exist when
            // items are added.
            InitializeComponent();

            imagepath = @"\Images\SNT single.png";
            testName = "single";

            //------------ NICHT ANRÜHREN !!!!! --------------------
            float[,] targets = { 
                {73, 131}, {265, 80}, {573, 77}, {668, 131}, {854, 52}, {1249, 252}, {1161, 41}, {218, 199}, {375, 252}, {566, 394}, {607, 222}, {790, 273}, {950, 153}, {1148, 210}, {93, 353}, {229, 419}, {393, 404}, {719, 425}, {955, 524}, {991, 335}, {1108, 405}, {105, 571}, {168, 506}, {508, 546}, {667, 525}, {1185, 892}, {1006, 613}, {1129, 571}, {224, 747}, {326, 604}, {554, 750}, {719, 641}, {838, 767}, {848, 870}, {1130, 737}, {104, 827}, {218, 908}, {354, 806}, {477, 909}, {683, 923} }; //40 Zielreize

            // Each row is an {x, y} pair in the same unscaled coordinate space as targets;
            // loadItemButtons reads column 0 as x and column 1 as y.
            float[,] falseT = {
                {128, 31}, {203, 84}, {360, 27}, {429, 108}, {743, 45}, {934, 86}, {990, 33}, {1231, 102}, {85, 198}, {376, 137}, {219, 122}, {556, 165}, {674, 208}, {777, 171}, {1051, 147}, {1188, 661}, {39, 271}, {268, 302}, {479, 298}, {573, 324}, {681, 329}, {908, 253}, {1186, 416}, {1160, 312}, {115, 461}, {324, 371}, {506, 451}, {509, 394}, {730, 265}, {858, 451}, {967, 443}, {1062, 543}, {41, 504}, {353, 514}, {455, 626}, {610, 510}, {746, 506}, {786, 337}, {1060, 935}, {1240, 506}, {44, 682}, {270, 602}, {440, 747}, {565, 626}, {920, 647}, {1039, 398}, {933, 824}, {1240, 661}, {173,649}, {340,706}, {429,881}, {602,673}, {674,777}, {879,747}, {979,735}, {1240,798}, {46,910}, {224,692}, {350,926}, {619,859}, {810,614}, {910,888}, {1018,818}, {1131,918} }; //64 False Targets

            float[,] dist = {
                {29,106}, {53,40}, {189,37}, {289,36}, {412, 64}, {461, 37}, {523, 30}, {618, 26}, {688, 32}, {581, 559}, {797, 35}, {920, 32}, {993, 83}, {1049, 45}, {1106, 55}, {1216, 46}, {100, 78}, {154, 115}, {124, 142}, {306, 122}, {351, 85}, {484, 164}, {492, 99}, {629, 103}, {690, 84}, {737, 116}, {797, 132}, {869, 102}, {998, 135}, {1062, 104}, {1133, 104}, {1192, 78}, {31, 173}, {158, 189}, {303, 414}, {265, 162}, {1059, 736}, {440, 163}, {547, 121}, {616, 169}, {712, 172}, {1071, 694}, {846, 147}, {891, 159}, {1133, 151}, {1089, 182}, {1197, 132}, {1247, 169}, {85, 247}, {171, 246}, {276, 221}, {324, 172}, {398, 198}, {434, 251}, {538, 216}, {627, 298}, {667, 251}, {743, 218}, {815, 216}, {888, 207}, {958, 201}, {1030, 201}, {1122, 258}, {1190, 187}, {91, 313}, {121, 282}, {226, 282}, {316, 263}, {337, 208}, {418, 305}, {517, 270}, {577, 264}, {1159, 776}, {735, 319}, {852, 266}, {953, 290}, {991, 252}, {1058, 257}, {1188, 254}, {1232, 322}, {199, 565}, {173, 307}, {212, 341}, {325, 303}, {374, 333}, {413, 356}, {524, 331}, {615, 361}, {480, 227}, {722, 369}, {848, 325}, {926, 330}, {921, 382}, {1046, 319}, {1102, 307}, {1253, 381}, {27, 353}, {133, 391}, {187, 393}, {269, 364}, {337, 453}, {466, 364}, {342, 654}, {713, 722}, {665, 389}, {775, 386}, {829, 406}, {869, 372}, {980, 387}, {1172, 371}, {1166, 454}, {1246, 446}, {45, 449}, {89, 416}, {184, 452}, {275, 463}, {401, 467}, {445, 433}, {563, 458}, {615, 447}, {686, 463}, {782, 453}, {788, 655}, {914, 467}, {1030, 450}, {1101, 362}, {1113, 452}, {1181, 505}, {100, 519}, {155, 584}, {226, 505}, {300, 495}, {395, 757}, {460, 499}, {545, 498}, {716, 548}, {674, 588}, {792, 553}, {830, 507}, {897, 514}, {995, 499}, {1067, 499}, {1132, 527}, {1213, 553}, {36, 559}, {86, 610}, {171, 716}, {276, 545}, {343, 554}, {421, 544}, {496, 691}, {514, 611}, {619, 603}, {742, 597}, {840, 566}, {905, 574}, {956, 587}, {1022, 562}, {1066, 606}, {1182, 606}, {34, 630}, {116, 646}, {217, 623}, {328, 767}, {391, 653}, {465, 574}, {444, 680}, {551, 686}, {675, 653}, {757, 694}, {888, 685}, {868, 626}, {959, 665}, {1046, 648}, {1128, 627}, {1244, 610}, {31, 758}, {99, 700}, {513, 802}, {275, 670}, {380, 859}, {404, 598}, {401, 703}, {500, 752}, {616, 746}, {658, 706}, {837, 687}, {928, 715}, {1010, 775}, {1060, 787}, {1015, 692}, {1144, 685}, {83, 787}, {107, 747}, {244, 836}, {276, 737}, {487, 858}, {323, 856}, {443, 814}, {670, 841}, {600, 787}, {759, 753}, {809, 727}, {787, 796}, {880, 816}, {960, 785}, {1194, 733}, {1247, 723}, {59, 848}, {155, 783}, {208, 796}, {274, 874}, {295, 801}, {546, 838}, {549, 886}, {707, 881}, {731, 813}, {787, 872}, {818, 828}, {977, 866}, {1060, 845}, {1110, 810}, {1169, 828}, {1227, 865}, {793, 83}, {98, 877}, {109, 921}, {163, 909}, {168, 855}, {284, 929}, {416, 932}, {524, 929}, {615, 927}, {762, 935}, {827, 926}, {896, 929}, {969, 919}, {1039, 886}, {1107, 872}, {1240, 929}}; //240 Distractoren

            //--- Zielreize
            loadItemButtons(targets, "target");

            //--- False Targets
            loadItemButtons(falseT, "falseTarget");

            //--- Distractors
            loadItemButtons(dist, "distractor");

            // Runs after the buttons are created; the button margins already assume the 800-pixel
            // width and the canvas height set here.
            loadImage();

        }

        //--------- LOAD ---------------------------------------------
        private void loadImage()
        {
            iTest.Width = 800;
            // 800 / 1.3333 ≈ 600.02, the same divisor loadItemButtons uses for y margins, so the
            // circles line up with the scaled image.
            cvTest.Height = iTest.Width / 1.3333;
            // imagepath begins with a backslash, so appending it to the working directory forms a
            // valid path; the image is found relative to the current directory, not the
            // executable's folder.
            iTest.Source = new BitmapImage(new Uri(Environment.CurrentDirectory + imagepath));

        }

        private void loadItemButtons(float[,] arr, string itemType)
        {
            // For a float[,] Rank is 2, and each row has two columns, so Length / Rank is the row
            // count, e.g. 80 / 2 = 40 for targets.
            for (int i = 0; i < (arr.Length / arr.Rank); i++)
            {
                itembutton itb = new itembutton();
                // ids are 1-based and restart in each table, so they repeat across item types.
                itb.id = i + 1;
                itb.type = itemType;
                itb.itemFound = false;
                itb.xPos = arr[i, 0];
                itb.yPos = arr[i, 1];
                // Converts the raw coordinates to percentages by dividing by 1283 and 959; the
                // margins below scale these to the 800-wide canvas.
                itb.xPosPerc = (itb.xPos / 1283) * 100;
                itb.yPosPerc = (itb.yPos / 959) * 100;
                // Maps x linearly so that 73 gives -1, 1248 gives +1 and 660.5 gives 0; e.g. x =
                // 854 gives (781/1175)·2 − 1 ≈ 0.329.
                itb.CoC = ((itb.xPos - 73) / (1248 - 73)) * 2.0f - 1.0f;
                itb.Width = 30;
                itb.Height = 30;
                // A radius of half the 30-pixel size turns the border into a circle.
                itb.CornerRadius = new CornerRadius(15);
                // Transparent rather than null, so that WPF hit-tests the whole circle and not
                // just its outline.
                itb.Background = Brushes.Transparent;
                //--- Mouse Events
                itb.MouseEnter += itemMouseEnter;
                itb.MouseLeave += itemMouseLeave;

                if (itemType == "target")
                {
                    itb.BorderThickness = new Thickness(2);
                    itb.BorderBrush = Brushes.Red;
                    // Centres the 30-pixel circle on the point: for {73,131}, x = 5.69·8 − 15 ≈
                    // 30.5 and y = 13.66·8/1.3333 − 15 ≈ 67.0.
                    itb.Margin = new Thickness(itb.xPosPerc * 8 - 15, itb.yPosPerc * 8 / 1.3333 - 15, 0, 0);
                    itb.MouseDown += targetClicked;
                    targetButtons.Add(itb);
                }    
                else if (itemType == "falseTarget")
                {
                    itb.BorderThickness = new Thickness(2);
                    itb.BorderBrush = Brushes.LightBlue;
                    itb.Margin = new Thickness(itb.xPosPerc * 8 - 15, itb.yPosPerc * 8 / 1.3333 - 15, 0, 0);
                    itb.MouseDown += falseTargetClicked;
                    falseTargetButtons.Add(itb);
                }
                else //---- Distractoren
                {
                    // No thickness is set, so a distractor's black border has zero width until the
                    // mouse hovers over it.
                    itb.BorderBrush = Brushes.Black;
                    itb.Margin = new Thickness(itb.xPosPerc * 8 - 15, itb.yPosPerc * 8 / 1.3333 - 15, 0, 0);
                    itb.MouseDown += distractorsClicked;
                    falseTargetButtons.Add(itb);
                }

                cvTest.Children.Add(itb);
                

            }

        }

        //--------- MOUSE ITEM -----------------------------------------
        private void itemMouseEnter(object sender, MouseEventArgs e)
        {
            itembutton itb = (itembutton)sender;
            // Hover highlights every type, distractors included.
            itb.BorderThickness = new Thickness(5);
        }
        private void itemMouseLeave(object sender, MouseEventArgs e)
        {
            itembutton itb = (itembutton)sender;
            // Matches the exact string the constructor passes for distractors, which restores
            // their zero-width border.
            if (itb.type != "distractor")
                itb.BorderThickness = new Thickness(2);
            else
                itb.BorderThickness = new Thickness(0);
        }
        private void targetClicked(object sender, MouseButtonEventArgs e)
        {
            itembutton itb = (itembutton)sender;
            // The status must change before showAnalysis runs, so that the labels show the new
            // counts.
            changeTargetStatus(itb);
            showAnalysis();
        }
        private void falseTargetClicked(object sender, MouseButtonEventArgs e)
        {
            itembutton itb = (itembutton)sender;
            changeFalseTargetStatus(itb);
            showAnalysis();
        }
        private void distractorsClicked(object sender, MouseButtonEventArgs e)
        {
            itembutton itb = (itembutton)sender;
            changeDistractorStatus(itb);
            showAnalysis();
        }

        private void changeTargetStatus(itembutton itb)
        {
            // Alpha 80 of 255 keeps the mark translucent so the image stays readable.
            Color lightRed = Color.FromArgb(80, 255, 0, 0);

            if (itb.itemFound == false)
            {
                itb.Background = new SolidColorBrush(lightRed);
                itb.itemFound = true;
                // The side is taken from xPosPerc, e.g. {668,131} gives 52.07 and counts as right.
                if (itb.xPosPerc < 50)
                    leftOmissions--;
                else
                    rightOmissions--;
            }
            else
            {
                itb.Background = Brushes.Transparent;
                itb.itemFound = false;
                if (itb.xPosPerc < 50)
                    leftOmissions++;
                else
                    rightOmissions++;
            }
        }

        private void changeFalseTargetStatus(itembutton itb)
        {
            Color lightBlue = Color.FromArgb(80, 0, 0, 255);

            if (itb.itemFound == false)
            {
                itb.Background = new SolidColorBrush(lightBlue);
                itb.itemFound = true;
                markedFalseTargets++;
            }   
            else
            {
                itb.Background = Brushes.Transparent;
                itb.itemFound = false;
                markedFalseTargets--;
            }
                
        }

        private void changeDistractorStatus(itembutton itb)
        {
            Color lightBlack = Color.FromArgb(80, 0, 0, 0);

            if (itb.itemFound == false)
            {
                itb.Background = new SolidColorBrush(lightBlack);
                itb.itemFound = true;
                markedDistractors++;
            }
            else
            {
                itb.Background = Brushes.Transparent;
                itb.itemFound = false;
                markedDistractors--;
            }
                
        }

        //--------- SHOW ANALYSIS -----------------------------------

        private void showAnalysis()
        {
            // Anzahl im linken / rechten Feld
            omLeft.Content = leftOmissions;
            omRight.Content = rightOmissions;
            omTotal.Content = leftOmissions + rightOmissions;
            // A positive value means more omissions on the left, e.g. 5 left and 2 right give 3.
            omLeft_Right.Content = leftOmissions - rightOmissions;

            // richtig markiert
            int correctCells = 40 - (leftOmissions + rightOmissions);

            // MEAN CoC
            float sumCoC = 0;
            // Only marked targets add to the sum; the divisor correctCells is derived from the
            // omission counters, not from this loop, so it relies on them matching the flags.
            foreach (var t in targetButtons)
            {
                if (t.itemFound == true)
                    sumCoC += t.CoC;
            }

            // False Targets
            lfalseTargets.Content = markedFalseTargets;
            lDistractors.Content = markedDistractors;
            int FT_D = markedFalseTargets - markedDistractors;
            lFT_DI.Content = FT_D;

            // A difference of 2 or 3 shows yellow, 4 or more red, and 1 or less (including
            // negative values) white.
            if (FT_D > 1 && FT_D < 4)
                lFT_DI.Background = Brushes.Yellow;
            else if ((markedFalseTargets - markedDistractors) > 3)
                lFT_DI.Background = Brushes.Red;
            else
                lFT_DI.Background = Brushes.White;

            //------------- MeanCoC angepasst an Tabellenwerte ---------------------
            if (correctCells > 0)
                lMeanCoC.Content = Math.Round((sumCoC / correctCells) + 0.051, 3);
            else
                lMeanCoC.Content = 0;

            if (testName == "single")
            {
                if (Convert.ToDouble(lMeanCoC.Content) > 0.069 && Convert.ToDouble(lMeanCoC.Content) < 0.081)
                    lMeanCoC.Background = Brushes.Yellow;
                else if (Convert.ToDouble(lMeanCoC.Content) > 0.081)
                    lMeanCoC.Background = Brushes.Red;
                else
                    lMeanCoC.Background = Brushes.White;

            }

            // The dual test uses higher cut-offs than the single one.
            if (testName == "dual")
            {
                if (Convert.ToDouble(lMeanCoC.Content) > 0.100 && Convert.ToDouble(lMeanCoC.Content) < 0.118)
                    lMeanCoC.Background = Brushes.Yellow;
                else if (Convert.ToDouble(lMeanCoC.Content) > 0.118)
                    lMeanCoC.Background = Brushes.Red;
                else
                    lMeanCoC.Background = Brushes.White;
            }

           

        }

        //--------- CLICK BUTTONS -----------------------------------

        private void bSNTsingle_Click(object sender, RoutedEventArgs e)
        {
            // Only the image and testName change; items, marks and counters stay as they are, and
            // the new thresholds take effect at the next showAnalysis, i.e. the next click on an
            // item.
            imagepath = @"\Images\SNT single.png";
            testName = "single";
            loadImage();
        }

        private void bSNTdual_Click(object sender, RoutedEventArgs e)
        {
            imagepath = @"\Images\SNT dual.png";
            testName = "dual";
            loadImage();
        }

        private void checkAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var t in targetButtons)
            {
                t.itemFound = false;
                // Clearing the flag first makes the toggle always mark the target, whatever its
                // earlier state.
                changeTargetStatus(t);

            }
            // Targets that were already marked were decremented a second time by the toggle, so
            // the counters are overwritten with the all-marked values.
            leftOmissions = 0;
            rightOmissions = 0;

            showAnalysis();
        }

        private void uncheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var t in targetButtons)
            {
                t.itemFound = true;
                // Setting the flag first makes the toggle always clear the target.
                changeTargetStatus(t);
            }
            // Overwrites the counts that the toggles pushed above 20 for targets that were already
            // unmarked.
            leftOmissions = 20;
            rightOmissions = 20;

            showAnalysis();
        }
    }

    /// <summary>
    /// Each instance is a Border that carries its item's data; loadItemButtons sets every property,
    /// and the click handlers read and flip itemFound.
    /// </summary>
    public class itembutton : Border
    {
        public int id { get; set; }
        public string type { get; set; } //target or false target or distractor
        public float xPos { get; set; }
        public float yPos { get; set; }
        public float xPosPerc { get; set; }
        public float yPosPerc { get; set; }
        /// <summary>
        /// Depends on xPos alone, running from −1 at x = 73 to +1 at x = 1248.
        /// </summary>
        public float CoC { get; set; }
        /// <summary>
        /// Flipped only by the change*Status methods and the check/uncheck buttons, which keep the
        /// counters in step with it.
        /// </summary>
        public bool itemFound { get; set; }


    }
}
