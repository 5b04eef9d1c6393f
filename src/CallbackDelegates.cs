/*
 * Declares callback delegate types that receive a response string or a loaded texture.
 */
using UnityEngine;

internal delegate void CallbackResponseString (string data);

internal delegate void LoadPictureCallback (Texture texture);
