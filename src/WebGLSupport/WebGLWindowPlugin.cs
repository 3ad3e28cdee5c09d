/*
 * Static WebGL window hooks that take focus and blur callbacks and a fullscreen injection request;
 * their bodies hold no statements.
 */
using System;
using UnityEngine;

namespace WebGLSupport {
    static class WebGLWindowPlugin
    {
        public static void WebGLWindowOnFocus(Action cb) {
        }

        public static void WebGLWindowOnBlur(Action cb) {
        }

        public static void WebGLWindowInjectFullscreen() {
        }
    }
}
