namespace PelroLor
{
    /// <summary>
    /// WinCanvas.ObjMode 的畫圖模式 (-4 拖移, -1 選取移動, 11 畫筆, 12 螢光筆)
    /// </summary>
    public enum DrawingMode
    {
        Drag = -4,
        Move = -1,
        Pen1 = 11,
        Pen2 = 12
    }

    /// <summary>
    /// AD_ANNOTATE_SetFitMode 的模式
    /// </summary>
    public enum ImageFitMode
    {
        OriginalRatioFillMax = 3
    }

    public enum Functions
    {
        CustomVideoSize = 12
    }
}
