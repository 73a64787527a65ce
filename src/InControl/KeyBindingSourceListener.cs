namespace InControl
{
    // @cond nodoc
    /// <summary>
    /// An <see cref="BindingSourceListener"/> that detects the next key pressed.
    /// </summary>
    public class KeyBindingSourceListener : BindingSourceListener
    {

        
        /// <summary>
        /// Used in <see cref="Listen"/> to detect button was pressed and then released.
        /// </summary>
        private KeyCombo detectFound;
        /// <summary>
        /// 0 means just started, 1 means a frame with no keys has been seen, and 2 means a
        /// combination has been captured.
        /// </summary>
        private int detectPhase = 0;
        
        /// <summary>
        /// Must run after each result so the next listen starts back at phase 0.
        /// </summary>
        public void Reset() {
            detectFound.Clear();
            detectPhase = 0;
        }

        
        /// <summary>
        /// The method listens for key combination from the user and returns.
        /// E.g., pressing LShift, then A, will only return LShift + A when this method is called on Update after A being released (at that point, all keys are pressed) 
        /// If user wants to release "LShift" at the middle, then it will return just LShift.
        /// </summary>
        /// <param name="listenOptions"></param>
        /// <param name="device"></param>
        /// <returns><c>BindingSource</c> if key is found, otherwise <c>null</c>.</returns>
        public BindingSource Listen(BindingListenOptions listenOptions, InputDevice device)
        {
            if (!listenOptions.IncludeKeys)
            {
                return null;
            }

            // The combination is returned only after all of its keys are released.
            if (detectFound.Count > 0 && !detectFound.IsPressed && detectPhase == 2) {//If keys remaining pressed, we abort anyway.
                //Denote that and only that the last character is released, means end.
                var combo = new KeyBindingSource(detectFound);
                Reset();
                return combo;
            }

            KeyCombo ret = KeyCombo.Detect(listenOptions.IncludeModifiersAsFirstClassKeys);
            if (ret.Count > 0) {
                // Keys held when listening starts are ignored, because phase 1 needs a frame with
                // nothing pressed first.
                if (detectPhase == 1) { //We met the first new key in the combination.
                    // Only the first detected combination is kept. Keys detected later in phase 2
                    // do not replace it.
                    detectFound = ret;
                    detectPhase = 2;
                }
            }else { //No changes to the key combination
                if (detectPhase == 0)
                    detectPhase = 1;
            }
            
            //We need to ensure that the user releases all pressed keys, else it might jeopardize other checks in KeyCombo.IsPressed.
            //However, note that we still want to return the intermediate keys.

            return null;
        }
    }

    // @endcond
}
