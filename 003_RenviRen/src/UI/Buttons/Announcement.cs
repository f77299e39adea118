/*
 * One queued announcement, created with its announced flag false.
 */
namespace RenviRen.UI.Buttons {
    public class Announcement {
        public bool announced;
        public Announcement() {
            this.announced = false;
        }
    }
}
