/*
 * Holds the switches that give flank protection to a trigger track, each with a required position
 * and a wish flag. AddSwitch keeps one entry per switch reference. Ready compares each switch's
 * real-life state with its required state. Show and Hide occupy or release the trigger track and
 * pass the call on to every item. Hash is an MD5 hex digest of the ToString text, so it depends
 * only on the trigger's description and the items' strings.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace RenviRen.Routes {

    public class Flank {
        private RenviRen.Track trigger;

        /// <summary>
        /// Kept in insertion order, and Switches and Text follow the same order; the indexer setter
        /// can replace an entry without the duplicate check that AddSwitch does.
        /// </summary>
        private List<FlankItem> protections;

        public Flank() {
            protections = new List<FlankItem>();
        }

        public FlankItem this[int index] {
            get { return protections[index]; }
            set { protections[index] = value; }
        }

        public RenviRen.Switch[] Switches {
            get {
                RenviRen.Switch[] switchArray =
                    new RenviRen.Switch[protections.Count];
                for (int index = 0; index < protections.Count; index++) {
                    switchArray[index] = protections[index].Item;
                }
                return switchArray;
            }
        }

        /// <summary>
        /// Wish items count too; an empty flank is Ready, and one switch whose real-life state
        /// differs from its required state makes the result false.
        /// </summary>
        public bool Ready {
            get {
                bool allSwitchesOk = true;
                foreach (FlankItem protection in protections) {
                    allSwitchesOk = allSwitchesOk && (protection.Item.SwitchStateRealLife == protection.RequiredState);
                }
                return allSwitchesOk;
            }
        }

        public RenviRen.Track Trigger {
            get { return trigger; }
            set { trigger = value; }
        }

        public int Count {
            get { return protections.Count; }
        }

        /// <summary>
        /// Shows only the first letter of the state's enum name, followed by " { Wish }" for wish
        /// items, one string per item in list order.
        /// </summary>
        public string[] Text {
            get {
                string[] list = new string[Count];
                for (int index = 0; index < Count; index++) {
                    list[index] = protections[index].Item.Description + ": " +
                                  protections[index].RequiredState.ToString().Substring(0, 1) +
                                  (protections[index].Wish ? " { Wish }" : "");
                }
                return list;
            }
        }

        /// <summary>
        /// Trigger must be set before this is called, because its Description is read; Hash and
        /// ListString both go through here.
        /// </summary>
        public override string ToString() {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Track " + trigger.Description);
            foreach (FlankItem protection in protections)
            {
                stringBuilder.Append(" " + protection);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Matches by reference; an existing entry is updated in place and keeps its position
        /// instead of being added a second time.
        /// </summary>
        public void AddSwitch(Switch switchItem, Switch.State requiredState, bool isWish) {
            bool found = false;
            foreach (FlankItem protection in protections) {
                if (protection.Item == switchItem) {
                    found = true;
                    protection.RequiredState = requiredState;
                    protection.Wish = isWish;
                    break;
                }
            }
            if (!found) {
                protections.Add(new FlankItem(switchItem, requiredState, isWish));
            }
        }

        /// <summary>
        /// The 16-byte digest becomes 32 uppercase hex characters. Encoding.ASCII turns any
        /// non-ASCII character into '?', so descriptions that differ only in such characters hash
        /// alike.
        /// </summary>
        public string Hash {
            get {
                StringBuilder builder = new StringBuilder();
                builder.Append(ToString());
                byte[] baInput = Encoding.ASCII.GetBytes(builder.ToString());

                byte[] hash = (new MD5CryptoServiceProvider()).ComputeHash(baInput);
                StringBuilder hashString = new StringBuilder(hash.Length);

                for (int i = 0; i < hash.Length; i++) {
                    hashString.Append(hash[i].ToString("X2"));
                }

                return hashString.ToString();
            }
        }

        /// <summary>
        /// Trigger must be set; each item is shown after the trigger track is occupied.
        /// </summary>
        public void Show() {
            Trigger.Occupy();
            foreach (FlankItem protection in protections) {
                protection.Show();
            }
        }

        public void Hide() {
            Trigger.Deoccupy();
            foreach (FlankItem protection in protections) {
                protection.Hide();
            }
        }

        public string ListString {
            get { return this.ToString(); }
        }

        /// <summary>
        /// Returns the first item whose switch Description equals the name exactly, or null when
        /// none does.
        /// </summary>
        public FlankItem WithName(string name) {
            FlankItem protectionItem = null;
            foreach (FlankItem protection in protections) {
                if (name == protection.Item.Description) {
                    protectionItem = protection;
                    break;
                }
            }
            return protectionItem;
        }
    }
}
