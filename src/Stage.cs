/*
 * Names the app's three stages: loader, GPS and AR drawing.
 */
using UnityEngine;

public enum Stage { Loader, GPS, ARDrawing }
