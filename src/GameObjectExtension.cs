/*
 * Walks a GameObject and every descendant depth first, giving each the same layer or tag. The
 * string-layer overload resolves the name once through LayerMask.NameToLayer and then reuses the
 * int walk.
 */
using UnityEngine;

/**
 * GameObject拡張メソッド
 */
public static class GameObjectExtension
{
    /**
     * レイヤー再帰設定
     */
    public static void SetLayerRecursively(this GameObject gameObject, int layer) {
        gameObject.layer = layer;

        // Enumerating a Transform yields only its direct children; the recursion reaches the
        // deeper levels.
        foreach (Transform transform in gameObject.transform) {
            SetLayerRecursively(transform.gameObject, layer);
        }
    }

    /**
     * レイヤー再帰設定  文字列指定
     */
    public static void SetLayerRecursively(this GameObject gameObject, string layerName) {
        SetLayerRecursively(gameObject, LayerMask.NameToLayer(layerName));
    }

    public static void setTagRecursively(this GameObject gameObject, string tag) {
        gameObject.tag = tag;

        foreach(Transform child in gameObject.transform) {
            setTagRecursively(child.gameObject, tag);
        }
    }
}
