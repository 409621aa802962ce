/*
 * Keeps a lock level and answers, for a request made at a given level, whether it is blocked or
 * allowed. Alongside it, holds one text message that stays active either indefinitely or until an
 * expiry time. The two classes share no state.
 */
using System;

namespace galneTra
{
    public class LockMode
    {
        /// <summary>
        /// The constructor starts this at UNLOCK, and the setter accepts any value without checks.
        /// </summary>
        eLockMode mode;

        public eLockMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public LockMode()
        {
           mode = eLockMode.UNLOCK;
        }

        /// <summary>
        /// Valuta se il mode attualmente impostato blocca la richiesta in ingresso
        /// Volendo usare il nome esplicito della funzione dovrebbe essere:
        /// <para> checkLockedRequest()</para>
        /// </summary>
        public bool IsLocked(eLockMode req)
        {
            // Results by request: UNLOCK is blocked only while mode is UNLOCK, ONLY_API is blocked
            // while mode is anything but FULL, and FULL is blocked only while mode is FULL. Any
            // other value is never blocked.
            bool toBeLocked = false;

            if (eLockMode.UNLOCK == req)
            {
                if (req == mode)
                    toBeLocked = true;
            }
            else if (eLockMode.ONLY_API == req)
            {
                if (eLockMode.FULL != mode)
                    toBeLocked = true;
            }
            else if (eLockMode.FULL == req)
            {
                if (eLockMode.FULL == mode)
                    toBeLocked = true;
            }
            else
            {
                toBeLocked = false;
            }
            return toBeLocked;
        }
        /// <summary>
        /// Same tests as IsLocked except for a FULL request, which is granted whatever the mode.
        /// With mode UNLOCK, IsLocked(FULL) is false but IsGranted(FULL) is true.
        /// </summary>
        public bool IsGranted(eLockMode req)
        {
            bool permit = false;

            if (eLockMode.FULL == req)
            {
                permit = true;
            }
            else if (eLockMode.ONLY_API == req)
            {
                if (eLockMode.FULL != mode)
                    permit = true;
            }
            else if (eLockMode.UNLOCK == req)
            {
                if (mode == req)
                    permit = true;
            }
            else
            {
                permit = false;
            }
            return permit;
        }

    }



    public class MessageWithTimer
    {
        string text;
        bool infinite;
        DateTime expire;
        public MessageWithTimer()
        {
            text = "";
            expire = DateTime.Now; 
            infinite = false;
        }
        
        public bool IsActive()
        {
            if ("" != text)
                if (infinite || DateTime.Now < expire)
                    return true;
            return false;
        }
        public bool Set(string text, int time)
        {
            if (text == String.Empty)
                return false;
            this.text = text;
            infinite = false;
            // A positive time counts milliseconds, a negative one counts seconds from its
            // magnitude, and zero means no expiry. Set("x", 1500) lasts 1.5 s, and Set("x", -5)
            // lasts 5 s. An empty text returns false and keeps the previous message.
            if (time > 0)
                expire = DateTime.Now.AddMilliseconds(time);
            else if (time < 0)
                expire = DateTime.Now.AddSeconds(-time);
            else
                infinite = true;
            return true;
        }
        public bool Reset()
        {
            text = "";
            expire = DateTime.Now;
            infinite = false;
            return true;
        }
        public string Message()
        {
            if (IsActive())
                return text;
            // Null, not an empty string, signals that no message is active; MessageInfinite
            // returns "" instead.
            return null;
        }
        public string MessageInfinite()
        {
            // Ignores expiry and returns the text only when it was set with time 0.
            if (infinite)
            {
                if (text != "")
                    return text;
            }
            return "";
        }
    }


    

}
