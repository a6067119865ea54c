/*
 * Keeps named float input values in a dictionary and exposes them through a static manager that
 * picks their source. In KeyMouse mode GetAxis reads Unity's Input.GetAxis; otherwise it reads
 * values written into the dictionary by on-screen controls. Unknown names read as 0, and switching
 * input type clears every stored value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameInput
{
    public class GameInput
    {
        Dictionary<string, float> inputDic;

        public GameInput()
        {
            inputDic = new Dictionary<string, float>();
            inputDic.Clear();
        }

        //update logic use this function
        private bool HasName(string name)
        {
            if (inputDic.ContainsKey(name))
            {
                return true;
            }
            return false;
        }

        // use only for init
        public void AddValue(string name, float value)
        {
            // AddValue and SetValue each call the other only in the branch where the other's check
            // passes, so both act as insert-or-update without looping.
            if (!HasName(name))
            {
                inputDic.Add(name, value);
            }
            else
            {
                SetValue(name, value);
            }
        }

        public void SetValue(string name, float value)
        {
            if (HasName(name))
            {
                inputDic[name] = value;
            }
            else
            {
                AddValue(name, value);
            }
        }

        public float GetValue(string name)
        {
            if (HasName(name))
            {
                return inputDic[name];
            }
            // A missing name returns 0, so an axis nobody has written reads as idle.
            return 0;
        }

        public void RemoveValue(string name)
        {
            inputDic.Remove(name);
        }

        public void Reset()
        {
            inputDic.Clear();
        }
    }

    public static class GameInputManager
    {
        public enum GameInputType
        {
            Touch,
            KeyMouse
        }

        public static GameInput gameInput;
        /// <summary>
        /// Never assigned in the static constructor, so it starts as Touch until SwitchInputType is
        /// called.
        /// </summary>
        public static GameInputType gameInputType;

        static GameInputManager()
        {
            gameInput = new GameInput();
        }

        public static void SwitchInputType(GameInputType type)
        {
            gameInputType = type;
            // logic call like init, need do reset
            gameInput.Reset();
        }

        public static float GetAxis(string name)
        {
            if (gameInputType == GameInputType.KeyMouse)
            {
                // using unity inputmanager
                return Input.GetAxis(name);
            }
            else
            {
                return gameInput.GetValue(name);
            }
        }

        /// <summary>
        /// Unlike GetAxis, this always reads the dictionary, even in KeyMouse mode.
        /// </summary>
        public static float GetAxisRaw(string name)
        {
            return gameInput.GetValue(name);
        }


        public static bool GetButton(string name)
        {
            // A button counts as held only strictly above 0.9; a value of exactly 0.9 reads as
            // released.
            if (gameInput.GetValue(name) > 0.9f)
            {
                return true;
            }
            return false;
        }
    }
}
