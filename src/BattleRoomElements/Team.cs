/*
 * Tracks a battle room team's living and dead members. Additions and removals of living members
 * are buffered until ApplyTeamListBuffer runs. Once the team's count reaches zero, the room is
 * asked to end the game for this team.
 */
using System.Collections.Generic;

using YCOM.Entities;
using YCOM.Support;
using YCOM.Rooms;

namespace YCOM.BattleRoomElements {
    public class Team {
        public string Name;

        private BufferedList<LivingEntity> teamMembers = new BufferedList<LivingEntity>();
        private BufferedList<LivingEntity> deadMembers = new BufferedList<LivingEntity>();

        BattleRoom room;

        public Team(string Name, BattleRoom room) {
            this.Name = Name;
            this.room = room;
        }

        public void ApplyTeamListBuffer() {
            teamMembers.ApplyBuffers();
        }

        public void AddTeamMember(LivingEntity e) {
            teamMembers.BufferAdd(e);
        }

        /// <summary>
        /// The dead list updates at once, while the living removal waits for the buffer. The end
        /// check relies on TotalCount, not on the applied list.
        /// </summary>
        public void RemoveTeamMember(LivingEntity e) {
            teamMembers.BufferRemove(e);
            deadMembers.Add(e);

            if (teamMembers.TotalCount() <= 0) {
                room.EndGame(this);
            }
        }

        public List<LivingEntity> TeamMembers {
            get { return teamMembers; }
        }

        public List<LivingEntity> DeadMemebers {
            get { return deadMembers; }
        }
    }
}
