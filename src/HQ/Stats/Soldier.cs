/*
 * Describes a soldier's identity, progression and battle stats. The constructor rolls every random
 * value: a name from the two name lists, a country from GameStats.Instance.Countries, and each
 * stat from its own range. It then queues four bonuses as not yet activated. CreateVersusTeam
 * relies on that constructor and overwrites a chosen subset of stats with object initializers, so
 * any stat it leaves out stays randomly rolled, along with the first name and country.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YCOM.Support;

namespace YCOM.HQ.Stats
{
    public class Soldier
    {
        //Static
        public static Soldier CreateNewRecruit()
        {
            // A recruit is simply a freshly constructed soldier, with every value coming from the
            // constructor's random rolls.
            return new Soldier();
        }

        /// <summary>
        /// Builds six fixed roles. Each initializer runs after the constructor, so LastName is
        /// replaced by the role name, while FirstName, country, CriticalHitLuck, CriticalHitDefense
        /// and Level keep their rolled or default values.
        /// </summary>
        public static List<Soldier> CreateVersusTeam()
        {
            Soldier first = new Soldier()
            {
                LastName = "Solider",
                Health = 8,
                Aim = 70,
                BaseAttack = 3,
                Evasiveness = 0,
				WalkDistance = 8,
				Patience = 25
            };
            Soldier second = new Soldier()
            {
                LastName = "Scout",
                Health = 6,
                Aim = 60,
                BaseAttack = 4,
                Evasiveness = 15,
				WalkDistance = 13,
				Patience = 25
            };
            Soldier third = new Soldier()
            {
                LastName = "Sniper",
                Health = 7,
                Aim = 90,
                BaseAttack = 6,
                Evasiveness = 0,
				WalkDistance = 5,
				Patience = 25
            };
            Soldier fourth = new Soldier()
            {
                LastName = "Heavy",
                Health = 15,
                Aim = 70,
                BaseAttack = 6,
                Evasiveness = 0,
				WalkDistance = 7,
				Patience = 25
			};
            // Blitz is the only role with Patience 10; the other five use 25.
            Soldier fifth = new Soldier()
            {
                LastName = "Blitz",
                Health = 10,
                Aim = 85,
                BaseAttack = 6,
                Evasiveness = 0,
				WalkDistance = 9,
				Patience = 10
			};
            Soldier sixth = new Soldier()
            {
                LastName = "Sharpshooter",
                Health = 7,
                Aim = 100,
                BaseAttack = 2,
                Evasiveness = 10,
				WalkDistance = 10,
				Patience = 25
            };

            // Sharpshooter is listed before Blitz, so index 4 is Sharpshooter and index 5 is
            // Blitz, unlike the declaration order.
            return new List<Soldier> { first, second, third, fourth, sixth, fifth };
        }

        /// <summary>
        /// The constructor picks from this list by index between 0 and Count, so adding or removing
        /// names changes the pool with no other edits.
        /// </summary>
        public static readonly List<string> FirstNames = new List<string>() {
        "Phil", "Cameron", "Susan", "Mark", "Apple", "Pancake", "Bob", "Lilly", "Wanda", "Harold", "Li", "Melissa", "Alex", "Barbra", "Harold", "Cardboard", "Carly", "Alexandra", "Daniel", 
        "Emma", "Jessica", "Ash", "Poppy", "Sunshine", "Eloise", "Fredrick", "Fritz", "Marcella", "Boo Boo", "Diamond Lace", "Simone", "Lawanda", "Munch", "Crabbs", "Holden", "Penelope", 
        "Adam", "Laurel", "Thomas", "The Brain", "Adolf", "Almond", "Zachary", "Ronan", "Carl", "Speckles", "Muse", "Gloom", "Pika", "Wilma", "J.C.","D.W.","Diana", "Yoyo", "Cocoum", "Timmy", 
        "Phillis", "Tyson", "Dwight", "Yorkie", "McLauren", "Derrick", "Daphne", "Lawson", "Brock", "Misty", "Monika", "Kathryn", "Mario", "Peach", "Donna", "Pajama Sam", "Harry", "Ron", "Frodo", 
        "Helda", "Jonas", "Steve", "Taylor", "Rebecca", "Raphel", "Stanley", "Max", "Mitch", "Justin", "Iris", "Anda", "Patrica", "Silly Sally", "Waltinda", "Rose", "Winkleberry", "Twinky", "Fart", 
        "Poop", "Candice", "Kelly", "Candid", "Ceasar", "Henri", "Hedi", "Linda", "Dorris", "Oprah", "Kenny", "Ben", "Duck", "Katjaa", "Caleb", "Dawn", "Fran", "Elena", "Heather", "Wendy", "Fresh", 
        "Prince", "Uranus", "Saturn", "Aristotle", "Normand", "Conker", "Garfield", "Carmen", "Dora", "Missingno", "Charmander", "Professor", "Vanessa", "Gary", "Garisson", "Zanoid", 
        "Sticker Face", "Peanut", "Sandwich", "Luigi", "Bowser", "Zelda", "Master", "Kitten", "Davey", "Harold The Homewrecker", "Batoven", "Mr.", "Mrs.", "Ronald McDonald", "Qwerty", "Subject 16", 
        "Xerox", "Smelly Child", "Useless Person", "Tyler", "FedEx", "Joe", "Russel", "Nutella", "Hermione", "Luna", "Violet", "Lemony", "Tiffany", "Jake", "Finn", "Marcy", "Simon", "Ice King", 
        "Fionna", "Sweetcheeks", "Jenny", "Smaug", "Bilbo", "Pippin", "Mary", "Ice Cream", "Sarah", "Megan", "Stephanie", "Sabrina", "Zack", "Becky", "Eric", "Tiger", "Simba", "Django", "Bill Nye", 
        "Charlie", "Dr.", "Hitler", "Christie", "Muscle Man", "Granny Giggles", "Poops", "Glados", "Darth Vader", "Micky", "Andrew", "Machine", "Mecha", "Carter", "Gavin", "Alice", "Evelyn", 
        "Zoey", "Charlotte" 
        };

        public static readonly List<string> LastNames = new List<string>() { "Yu", "Einstein", "Hutchingson", "Green", "Robinson", "Babyheart", "Babyface", "Butterfingers", "Manly", "Strong", "Lenard", 
        "Wonderbread", "Handlebar Mustache", "Pickles", "Neverending", "Not Dead", "Alive", "Mustard", "Violet", "Bricks", "Ketchum", "Horton", "Carls", "Adamson", "Hitch", "Cocoa", "Weaver", "Poppins", 
        "Wallet", "Brambleton", "Quillaby", "Wang", "Li", "Booth", "Clinton", "Kennedy", "Smith Jr.", "Bobby", "McMullin", "Lincoln", "Washington", "Jones", "Zigelstein", "Handburger", "Hart", "The Dude", "Van Moren",
        "Wilkinson", "Evans", "Eisenburg", "Biggse", "Turner", "Punch Out", "McWarrior", "Liverquiver", "Gallbladder", "Whisperer", "Monkey Farts", "Needles", "Rock", "Metal Foot", "Grossface", "Princess", 
        "HankerMcTanker", "Noodle Soup", "Ugly", "Potter", "Weasley", "Engles", "Hufflepuff", "Brothers", "Heap", "Swift", "Black", "Parable", "Maximum", "Timberlake", "Disney", "Linear Algebra", "Your Mom", 
        "Tard", "Clark", "McHandy", "McMommy", "Man", "Everett", "Parker", "Gray", "Simpson", "Parker", "Funky Fresh", "Horsefall", "Mars", "Cookie", "Sherman", "Cupcake", "Tiddlefingers", "Landowner", 
        "Harper", "Trudeau", "MacDonald", "Crosby", "King", "Queen", "Romanov", "Prince", "Pluto", "Big", "Small", "Little", "Fat", "Bubble Boy", "The Magnificent", "Candy", "Uncanny", "Smells Bad", 
        "The Conqueror", "San Diego", "The Explora", "Kanto", "Jhoto", "Oak", "Elm", "Butter", "Homie", "Hickory", "Jumper", "Hand", "Cannon", "Beethoven", "Vance", "Kleenex", "Fed Up", "Bounty",
        "Baudelaire", "The Dog", "The Human", "Bubblegum", "Outrageous", "Best Friend", "Idiot", "Baby Baby", "Klondike Bar", "Law", "Zhou", "Pelliver", "Watson", "Tumbrell", "Ostravin", "Van Quorley", 
        "Dredmarsh", "Blair", "Tran", "Hollivane", "Fleck", "Shea", "Chan", "Cui", "Marrowick", "Tessamond", "Vorlinsky", "Boot", "Yoodle-Doodle", "Bryce", "The Science Guy", "Care Bear Stare", "Unicorn",
        "Megakiller", "The Candlestick Maker", "Nice", "Camp", "Taylor", "Brindlethorpe", "Faulk", "Poopington", "Mouse", "Miller", "McGill", "Harvard", "Ryerson", "York"};
            
        //Non-static
        public string FirstName;
        public string LastName;

        public Country MyCountry;

        public int Level;
        public int InjuredDays;
        /// <summary>
        /// Starts at 1 for every soldier, including those made by CreateVersusTeam.
        /// </summary>
        public int Points = 1;
        /// <summary>
        /// Filled by the constructor with the crit, evasive, tough and runner bonuses, in that
        /// order, while Bonuses starts empty.
        /// </summary>
        public List<SoldierBonus> UnactivatedBonus = new List<SoldierBonus>();
        public List<SoldierBonus> Bonuses = new List<SoldierBonus>();

        /// <summary>
        /// For example, FirstName Phil, LastName Yu and Level 1 give "Phil Yu (Lvl 1)".
        /// </summary>
        public String FullNameAndLevel { get { return FirstName + " " + LastName + " (Lvl " + Level + ")"; } }
        public String FullName { get { return FirstName + " " + LastName; } }
            //Battle Stats
        public int Aim;
        public int Health;
        public int BaseAttack;
        public int Patience;
        /// <summary>
        /// CriticalHitLuck and CriticalHitDefense are set only by the constructor's rolls, since
        /// CreateVersusTeam never overrides them.
        /// </summary>
        public int CriticalHitLuck;
        public int CriticalHitDefense;
        /// <summary>
        /// Recruits roll between 0 and 8; the Scout and Sharpshooter roles set 15 and 10 instead.
        /// </summary>
        public int Evasiveness;
        public int WalkDistance;

        //EQUIPGMENT
        public int MaxItems;
        /// <summary>
        /// Starts as an empty list; the constructor sets MaxItems to 2 alongside it.
        /// </summary>
        public List<Equippable> EquippedItems;

        //Constructor
        public Soldier()
        {
            UnactivatedBonus.Add(SoldierBonus.CreateCritBonus());
            UnactivatedBonus.Add(SoldierBonus.CreateEvasiveBonus());
            UnactivatedBonus.Add(SoldierBonus.CreateToughBonus());
            UnactivatedBonus.Add(SoldierBonus.CreateRunnerBonus());

            // The two name indexes are rolled independently, so any first name can pair with any
            // last name.
            FirstName = FirstNames[MathExtra.GetRandomInt(0, FirstNames.Count)];
            LastName = LastNames[MathExtra.GetRandomInt(0, LastNames.Count)];
            // Requires GameStats.Instance to exist with a non-empty Countries list before any
            // Soldier is built, including the ones made in CreateVersusTeam, because the roll
            // indexes into that list.
            MyCountry = GameStats.Instance.Countries[MathExtra.GetRandomInt(0, GameStats.Instance.Countries.Count)];
            Level = 1;
            // Recruits draw Aim between 55 and 75, and the versus roles later replace it with
            // values from 60 to 100.
            Aim = MathExtra.GetRandomInt(55, 75);
            Health = MathExtra.GetRandomInt(4, 6);
            // One roll in five yields 4 attack and the rest yield 3.
            BaseAttack = MathExtra.GetRandomInt(0, 5) == 0 ? 4 : 3;
            // Patience rolls between 40 and 50, above the 25 or 10 that the versus roles assign.
            Patience = MathExtra.GetRandomInt(40, 50);
            CriticalHitLuck = MathExtra.GetRandomInt(5, 15);
            CriticalHitDefense = MathExtra.GetRandomInt(0, 5);
            Evasiveness = MathExtra.GetRandomInt(0, 8);
            WalkDistance = MathExtra.GetRandomInt(6, 9);
            
            // This runs after the attack roll, so a soldier named Anda ends with BaseAttack 8 or 9
            // instead of 3 or 4.
            if (FirstName == "Anda")
                BaseAttack += 5;

            MaxItems = 2;
            EquippedItems = new List<Equippable>();
        }

    }
}
