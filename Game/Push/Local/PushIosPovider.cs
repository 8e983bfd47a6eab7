/*
 * An IPushProvider whose methods, including the Initialize called by its constructor, have empty
 * bodies, so its scheduling and cancelling calls have no effect.
 */
namespace Push.Local
{
    public class PushIosPovider : IPushProvider
    {
        
        public PushIosPovider()
        {
            Initialize();
        }

        public void SendPush(int id, string title, string message, long startDelay, long repeatDelay, int repeatCount)
        {
        }

        public void CancelPush(int id)
        {
        }

        public void CancelAllPush()
        {
        }

        public void Initialize()
        {
        }
    }
}
