/*
 * Provides mobile input hooks that do nothing: registration returns 0 and callbacks are never
 * invoked.
 */
using System;
using UnityEngine;

namespace WebGLSupport
{
    internal class WebGLInputMobilePlugin
    {

        public static int WebGLInputMobileRegister(Action<int> OnTouchEnd)
        {
            return 0;
        }

        public static void WebGLInputMobileOnFocusOut(int id, Action<int> OnFocusOut)
        {
        }

    }
}
