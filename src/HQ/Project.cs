/*
 * Holds the data for one headquarters research project and runs its two confirm-and-pay flows,
 * with all game state read and changed through the GameStats.Instance singleton. ResearchProject
 * shows a confirmation prompt whose delegate checks alloys, charges the price through
 * room.RunTransaction, takes the project out of ResearchProjects and schedules a DatedEvent. When
 * that event finishes, it clears ResearchInProgress, moves the same instance into BuildProjects if
 * it has a BuildAction, and runs ResearchAction. BuildProject follows the same check-then-charge
 * pattern and then invokes BuildAction, leaving BuildProjects untouched. The static factories set
 * up concrete projects, and some of them chain by adding a follow-up project to ResearchProjects
 * from their ResearchAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YCOM.HQ.Stats;

namespace YCOM.HQ
{
    /// <summary>
    /// A research project for the headquarters that may unlock a workshop build
    /// </summary>
    public class Project
    {
        ///The start title of the project:
        ///Eg "Research Carbon Fibre Alloys"
        public string ResearchTitle;
        ///Project title for events screen
        public string ShortResearchTitle;
        /// <summary>
        /// Alien alloys subtracted when research is confirmed; 0 leaves the alloy line out of the
        /// prompt.
        /// </summary>
        public int ResearchAlloys;
        /// <summary>
        /// Money passed to room.RunTransaction; defaults to 0, so only projects that set it show a
        /// cost line, though the transaction is still run.
        /// </summary>
        public int ResearchPrice = 0;
        /// <summary>
        /// Shown in the prompt and handed to DatedEvent as the delay before the completion
        /// delegate.
        /// </summary>
        public int ResearchDays;
        ///Text notifying the command the results of our brilliant features
        public string ResearchResults;
        ///Activated after research fully completed
        public Action ResearchAction = null;

        //The title of the build:
        ///Eg "Build Combat Goggles"
        public string BuildTitle;
        ///Eg "Builds instantly\nIncreases Aim"
        public string BuildInfo;
        /// <summary>
        /// Charged through RunTransaction each time a build is confirmed; 0 drops the cost line.
        /// </summary>
        public int BuildPrice;

        /// <summary>
        /// Alloys subtracted after a successful build payment; defaults to 0, as most factories
        /// leave it unset.
        /// </summary>
        public int BuildAlloys;
        ///The action invoked when the project is built in the workshop
        public Action BuildAction = null;

        /// <summary>
        /// Example: for CreateHeavyArmourProject the prompt reads "Requires 20 alien alloys." and
        /// "Takes 6 days to research.", with no cost line because ResearchPrice is 0.
        /// </summary>
        public void ResearchProject(HeadQuatersRoom room)
        {
            // The delegate handed to OverlayWindow holds every payment and scheduling step, so
            // building the prompt charges nothing.
            room.AddPrompt(new OverlayWindow(
                "Confirm \"" + ResearchTitle + "\"?\n" +
                (ResearchAlloys > 0 ? "> Requires " + ResearchAlloys + " alien alloys.\n" : "") +
                (ResearchPrice > 0 ? "> Costs " + ResearchPrice + "$.\n" : "") +
                "> Takes " + ResearchDays + " days to research.",
                delegate()
                {
                    //If we have the capital required
                    if (GameStats.Instance.AlienAlloys >= ResearchAlloys)
                    {
                        // Alloys are checked before money, so an alloy shortfall charges nothing;
                        // a false result from RunTransaction skips everything below, including
                        // closing the panel.
                        if (room.RunTransaction(ResearchPrice))
                        {
                            // Set here and cleared only by the completion delegate; removing the
                            // project from ResearchProjects next keeps it from being started
                            // twice.
                            GameStats.Instance.ResearchInProgress = true;
                            //Remove the project from the list:
                            GameStats.Instance.ResearchProjects.Remove(this);

                            //Remove the alloys that we required to conduct said research
                            GameStats.Instance.AlienAlloys -= ResearchAlloys;

                            //Add a special event that symbolizes the completition of this task
                            GameStats.Instance.Events.Add(new DatedEvent(
                                "\"" + ResearchTitle + "\" Results:\n\n" + ResearchResults +
                                (BuildAction != null ? "\n\n> New workshop project available!" : ""),

                                ShortResearchTitle,
                                ResearchDays,
                                delegate()
                                {
                                // Runs when the DatedEvent completes. Only projects with a
                                // BuildAction are re-added to BuildProjects, so research-only ones
                                // such as BetterGrenadesProject never reach the workshop.
                                // ResearchAction runs last, and for chained projects it adds the
                                // next project to ResearchProjects.
                                GameStats.Instance.ResearchInProgress = false;

                                //So yea, this method runs when this project has finished, so go ahead and
                                    //update the workshop section with the build thingy now that we've finished off
                                    //researching
                                    if (BuildAction != null)
                                        GameStats.Instance.BuildProjects.Add(this);

                                //Well what are you waiting for?!
                                    if (ResearchAction != null)
                                        ResearchAction();
                                }
                            ));

                            //Close our popup room
                            room.panel.PopHighestPanel();
                        }
                    }
                    else
                        room.AddPrompt(new OverlayWindow("You don't have enough alien alloys to research this!", null));
                }
            ));
        }

        /// <summary>
        /// Same flow as ResearchProject: the alloy check, then the price through RunTransaction,
        /// then the alloy deduction and BuildAction. Projects reach BuildProjects only through the
        /// completion callback, and only when BuildAction is set.
        /// </summary>
        public void BuildProject(HeadQuatersRoom room)
        {
            // Lists the price before the alloys, the reverse of the research prompt; for heavy
            // armour it shows "Costs 220$.", then "Requires 5 alloys.", then BuildInfo.
            room.AddPrompt(new OverlayWindow(
                "Confirm \"" + BuildTitle + "\"?\n" +
                (BuildPrice > 0 ? "> Costs " + BuildPrice + "$.\n" : "") +
                (BuildAlloys > 0 ? "> Requires " + BuildAlloys + " alloys.\n" : "") +
                BuildInfo,
                delegate()
                {
                    //If we have the capital required
                    if (GameStats.Instance.AlienAlloys >= BuildAlloys)
                    {
                        // Alloys are deducted only after the payment succeeds, so a failed
                        // transaction leaves them unchanged.
                        if (room.RunTransaction(BuildPrice))
                        {
                            //Remove the alloys required to build this project:
                            GameStats.Instance.AlienAlloys -= BuildAlloys;

                            //Invoke the build action
                            BuildAction();
                        }
                    }
                    else
                        room.AddPrompt(new OverlayWindow("You don't have enough alien alloys to research this!", null));
                }
            ));
        }

        #region Projects

        /// <summary>
        /// Free 6-day research with no follow-up, since ResearchAction stays null; each build costs
        /// 100 and no alloys.
        /// </summary>
        public static Project CreateScopeProject()
        {
            return new Project
            {
                ResearchTitle = "Research Aiming Technology",
                ShortResearchTitle = "Aiming Tech.",
                ResearchAlloys = 0,
                ResearchDays = 6,

                ResearchResults = "According to our research, soldiers aim much better\n" +
                "when they close one eye- just like in the movies.\n" +
                "So, we've developed a state of the art eye-patch\n" +
                "to permanently keep one eye shut- FOREVER.",


                BuildTitle = "Build Eye-Patch",
                BuildInfo = "> Builds instantly\n" +
                "> Increases Aim by 7",
                BuildPrice = 100,
                //Attach an action to add the equippable item on completition
                BuildAction = delegate()
                {
                    // Adds the result of Equippable.BuildEyePatch to EquippableItems on every
                    // confirmed build.
                    GameStats.Instance.EquippableItems.Add(Equippable.BuildEyePatch());
                },
            };
        }

        /// <summary>
        /// First link of a chain: finishing this research also unlocks CreateHeavyArmourProject.
        /// </summary>
        public static Project CreateArmourProject()
        {
            return new Project
            {
                ResearchTitle = "Research Armour",
                ShortResearchTitle = "Armour Tech.",
                ResearchAlloys = 0,
                ResearchDays = 7,

                ResearchResults = "By padding the armour with a special\n" +
                "synthetic material, we can greatly increase\n" +
                "the defensive power of our armour.",


                BuildTitle = "Build Light Armour",
                BuildInfo = "> Builds instantly\n" +
                "> Increases Health by 2",
                BuildPrice = 100,

                ResearchAction = delegate()
                {
                    // Runs after this project has been added to BuildProjects, and a fresh Project
                    // comes from the factory each time.
                    GameStats.Instance.ResearchProjects.Add(CreateHeavyArmourProject());
                },
                BuildAction = delegate()
                {
                    GameStats.Instance.EquippableItems.Add(Equippable.BuildArmour());
                },
            };
        }
        /// <summary>
        /// In this file it is created only by the armour project's ResearchAction.
        /// </summary>
        public static Project CreateHeavyArmourProject()
        {
            // Needs 20 alloys to research, then 220 money plus 5 alloys for each build.
            return new Project
            {
                ResearchTitle = "Research Alien Armour",
                ShortResearchTitle = "Alien Armour Tech.",
                ResearchAlloys = 20,
                ResearchDays = 6,

                ResearchResults = "Alien tears have been shown to be highly defensive\n" +
                "against explosions. The primary problem was that\n" +
                "extracting the tears from captive aliens was a\n" +
                "mystery. After extensive research, we discovered\n" +
                "that most of the aliens are actually very sensitive.\n" +
                "We just sit 'em down in front of \"The Titanic\"\n" +
                "and let Leo do the work.",


                BuildTitle = "Build Alien Armour",
                BuildInfo = "> Builds instantly\n" +
                "> Increases Health by 5",
                BuildPrice = 220,
                BuildAlloys = 5,

                BuildAction = delegate()
                {
                    GameStats.Instance.EquippableItems.Add(Equippable.BuildAlienArmour());
                },
            };
        }

        /// <summary>
        /// Chains to CreatePlasmaProject once its research completes.
        /// </summary>
        public static Project CreateLaserProject()
        {
            return new Project
            {
                ResearchTitle = "Research Laser Technology",
                ShortResearchTitle = "Laser Tech.",
                ResearchAlloys = 0,
                ResearchDays = 8,

                ResearchResults = "As it turns out, laser technology is not nearly\n" +
                "as complicated as we first anticipated. We can\n" +
                "easily build powerful laser weapons that will\n" +
                "greatly improve the offensive force of our soldiers.",


                BuildTitle = "Build Laser Rifle",
                BuildInfo = "> Builds instantly\n" +
                "> Increases Attack by 2",
                BuildPrice = 80,

                ResearchAction = delegate()
                {
                    GameStats.Instance.ResearchProjects.Add(CreatePlasmaProject());
                },
                BuildAction = delegate()
                {
                    GameStats.Instance.EquippableItems.Add(Equippable.BuildLaserRifle());
                },
            };
        }
        /// <summary>
        /// End of the laser chain: ResearchAction is null, so completion only opens the build.
        /// </summary>
        public static Project CreatePlasmaProject()
        {
            return new Project
            {
                ResearchTitle = "Research Plasma Technology",
                ShortResearchTitle = "Plasma Tech.",
                ResearchAlloys = 20,
                ResearchDays = 12,

                ResearchResults = "The plasma technology we recovered from alien\n" +
                "ships has revealed many insights into not\n" +
                "only alien weapondry, but alien culture too.\n" +
                "Most alien plasma weapons served not only to\n" +
                "exterminate enemies, but also act as a hygenic aid." ,



                BuildTitle = "Build Plasma Rifle",
                BuildInfo = "> Builds instantly\n" +
                "> Increases Attack by 4",
                BuildPrice = 190,
                BuildAlloys = 5,

                ResearchAction = null,
                BuildAction = delegate()
                {
                    GameStats.Instance.EquippableItems.Add(Equippable.BuildPlasmaRifle());
                },
            };
        }

        /// <summary>
        /// Research-only project: with no BuildAction it never enters BuildProjects. Its prompt
        /// asks for 150 alloys and 250$.
        /// </summary>
        public static Project BetterGrenadesProject()
        {
            return new Project
            {
                ResearchTitle = "Research Alien Grenades",
                ShortResearchTitle = "Grenade Tech.",
                ResearchAlloys = 150,
                ResearchPrice = 250,
                ResearchDays = 12,

                ResearchResults = "Honestly, we plugged away at these alien grenades\n" +
                "for days and they are still a mystery to us. To\n" +
                "make up for our lack of progress, we made our\n" +
                "grenades bigger and stuffed more gunpowder into\n" +
                "them (along with the fragments of recycled toys)\n" +
                "to increase the offensive power of them to 5.",

                ResearchAction = delegate()
                {
                    // Sets an absolute value rather than adding to it, so it gives the same result
                    // however often it runs.
                    GameStats.Instance.GrenadePower = 5;
                },
            };
        }

        /// <summary>
        /// Research-only project whose completion raises the squad limit; the prompt shows 100
        /// alloys and 300$.
        /// </summary>
        public static Project AdditionalMemberProject()
        {
            return new Project
            {
                ResearchTitle = "Research Xtreme Weight Loss Diet",
                ShortResearchTitle = "Weight Loss Tech.",
                ResearchAlloys = 100,
                ResearchDays = 12,
                ResearchPrice = 300,

                ResearchResults = "It was tough- but after an extensive and rigourous\n" +
                "diet that involved serious lifestyle changes, our\n" +
                "soldiers are looking healthy and absolutely\n" +
                "gorgeous. Now that they weigh significantly less\n" +
                "we can fit more of them on our deployment plane!\n" +
                "You can now bring 6 soldiers on a mission!",

                ResearchAction = delegate()
                {
                    // Absolute assignment, like GrenadePower above.
                    GameStats.Instance.MaxSoldiersPerMission = 6;
                },
            };
        }
        #endregion
    }
}
