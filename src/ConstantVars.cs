using UnityEngine;

public static class ConstantVars
{
    public static bool useCors =>
#if UNITY_EDITOR
        false;
#else
        false;
#endif

    #region URLs
    public static string CORS_URL = "https://cors.game-services.example/";
    public static string COLLIDER_DB_URL = "https://colliders.game-services.example/";
    public static string AI_DB_URL = "http://spritesheet-database.game-services.example/";

    public static string DESCRIPTION_MODEL_URL = "https://description-model.game-services.example/predictions";
    public static string REM_BG_URL = "https://remove.game-services.example/predictions";
    public static string MODEL_URL = "https://ai_prod.game-services.example/predictions";
    public static string COLOUR_SHIFT_URL = "https://recolor.game-services.example/predictions";

    public static string AVATAR_DB_URL = "https://spritesheet-holder.game-services.example/";

    public static string SEMANTIC_DB_URL = "http://127.0.0.1:65532/";
    #endregion

    #region AI Service URL
    public static string TEMP_AI_URL = "http://203.0.113.20/predictions";
    #endregion

    #region Misc
    public static string B64_STR = "data:image/png;base64,";
    public static int B64_COUNT = 22;
    public static float TILE_SIZE = 0.16f;

    public static bool USE_SEMANTIC_SEARCH = true;
    #endregion
}
