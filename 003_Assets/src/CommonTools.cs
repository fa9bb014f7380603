/*
 * Static helpers shared across the game: finding map and map-pack files under StreamingAssets,
 * screen capture and pixel reads, building editor widgets from PrefabRepertory prefabs under
 * ComponentEditPanel, MD5 hashing, color and text formatting, and small geometry and resolution
 * helpers. The map loaders choose the story folder or the normal folder from MapCreater's edit
 * mode or from an explicit flag. The capture methods share GetScreenTextureByRect, which passes
 * its texture to the caller to destroy. SqliteConnector compares the results of the two MD5
 * helpers, so both must keep the same lowercase hex format.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class CommonTools
{
    /// <summary>
    /// These are static readonly rather than const because they are built from
    /// Application.streamingAssetsPath. Each path ends with a slash, so a file name can be appended
    /// directly.
    /// </summary>
    public readonly static string MAP_FILE_PATH = Application.streamingAssetsPath + "/Maps/";//地图保存路径
    public readonly static string STORY_MAP_FILE_PATH = Application.streamingAssetsPath + "/Maps/StoryMaps/";
    public readonly static string STORY_MAPPACK_FILE_PATH = Application.streamingAssetsPath + "/Maps/StoryMaps/MapPack/";
    /// <summary>
    /// Download folders sit inside their parent folders, so LoadMapData's top-level file search
    /// does not list their files.
    /// </summary>
    public readonly static string DOWNLOAD_MAP_FILE_PATH = Application.streamingAssetsPath + "/Maps/Download/";

    public readonly static string MAPPACK_FILE_PATH = Application.streamingAssetsPath + "/Maps/MapPack/";
    public readonly static string DOWNLOAD_MAPPACK_FILE_PATH = Application.streamingAssetsPath + "/Maps/MapPack/Download/";

    /// <summary>
    /// These are relative folder prefixes ending in a slash, so a resource name can be appended
    /// directly.
    /// </summary>
    public const string DEFAULT_TERRAIN_SPRITE_PATH = "Prefabs/Terrains/";//默认地形精灵路径
    public const string DEFAULT_COMPONENT_PREFAB_PATH = "Prefabs/Components/";//默认组件预制体路径
    public const string DEFAULT_ADORNMENT_PREFAB_PATH = "Prefabs/Components/Adornments/";//默认装饰品预制体路径

    /// <summary>
    /// 防止点击UI穿透
    /// </summary>
    /// <returns></returns>
    public static bool IsTouchedUI()
    {
        // On mobile only the first touch is checked, and only while it begins or moves; a
        // stationary or ending touch falls through to false. On desktop the mouse pointer is
        // tested. Both branches need an EventSystem in the scene.
        if (Application.isMobilePlatform)//移动设备判断点击UI
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved)//点下和碰着的时候
                {
                    return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
                }
            }
        }
        else//PC端判断点击UI
        {
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        }

        return false;
    }

    public static List<MapFileInfo> LoadMapData(bool loadStory = false)
    {
        string mapPath = MAP_FILE_PATH;
        List<MapFileInfo> mapInfoList = new List<MapFileInfo>();

        // Normal maps are .ewmap files in Maps; story maps are .json files in StoryMaps.
        string fileExtension = ".ewmap";
        // && binds tighter than ||, so story mode applies when the editor exists and is in story
        // edit mode, or whenever loadStory is true.
        bool isStoryMap = MapCreater.instance != null && MapCreater.instance.IsStoryEditMode || loadStory;
        if (isStoryMap)
        {
            mapPath = STORY_MAP_FILE_PATH;
            fileExtension = ".json";
        }

        if (!Directory.Exists(mapPath))
        {
            // Creating the folder means a first run returns an empty list, because GetFiles would
            // throw on a missing directory.
            Directory.CreateDirectory(mapPath);
        }

        // Only the top folder is searched, so the StoryMaps and Download subfolders are not listed
        // with the normal maps.
        string[] mapFileFullNameArray = Directory.GetFiles(mapPath, "*" + fileExtension);
        foreach (string full_name in mapFileFullNameArray)
        {
            // The display name is the file name without its extension; for example,
            // ".../Maps/Forest.ewmap" gives "Forest". The full path is kept alongside it.
            MapFileInfo info = new MapFileInfo(Path.GetFileNameWithoutExtension(full_name), full_name);
            mapInfoList.Add(info);
        }
        return mapInfoList;
    }

    public static List<MapPackInfo> LoadMapPackData(bool loadStory = false)
    {
        List<MapPackInfo> mapPackInfoList = new List<MapPackInfo>();

        string fileExtension = string.Empty;
        string relativeFilePath = string.Empty;

        bool isStoryMap = MapCreater.instance != null && MapCreater.instance.IsStoryEditMode || loadStory;
        if (isStoryMap)
        {
            // The folder is given relative to StreamingAssets with no slash at either end, because
            // it is passed to AndroidAPI and also joined with "/" below.
            relativeFilePath = "Maps/StoryMaps/MapPack";
            fileExtension = ".json";
        }
        else
        {
            relativeFilePath = "Maps/MapPack";
            fileExtension = ".pack";
        }

        // Each entry is treated as a name inside that folder, since it is appended to the folder
        // path.
        string[] fileFullNameArray = AndroidAPI.GetStreamingAssetsFiles(relativeFilePath);
        for (int i = 0; i < fileFullNameArray.Length; i++)
        {
            MapPackInfo mapPackInfo = new MapPackInfo();
            var fileFullName = fileFullNameArray[i];

            // Entries with any other extension are skipped, and the MapPackInfo built in that
            // iteration is dropped.
            if (fileFullName.EndsWith(fileExtension))
            {
                string filePath = Application.streamingAssetsPath + "/" + relativeFilePath + "/" + fileFullName;
                // The MapPackInfo fills itself from the file and is then added to the list.
                mapPackInfo.GetMapPackInfoInJson(filePath, MapFileType.FileSystem);
                mapPackInfoList.Add(mapPackInfo);
            }
        }

        return mapPackInfoList;
    }

    /// <summary>
    /// 以from为起始方向，计算到to的夹角
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public static float Vector2Angle(Vector3 from, Vector3 to)
    {
        float result;

        // Only the z part of the cross product is used: from.x*to.y - from.y*to.x is positive when
        // to lies counterclockwise of from in the x-y plane.
        Vector3 antiClockwise = Vector3.Cross(from, to); //判断是顺时针还是逆时针旋转，返回一个新的向量垂直与这两个向量
        // Vector2.Angle ignores z and returns an unsigned angle from 0 to 180 degrees.
        result = Vector2.Angle(from, to);//计算出两个向量的夹角
        // Counterclockwise turns come back negative and clockwise turns positive. For example,
        // from (1,0,0) to (0,1,0) gives z = 1, so the method returns -90.
        return antiClockwise.z > 0 ? -result : result;
    }

    /// <summary>
    /// 按矩形框大小截图
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public static Texture2D GetScreenTextureByRect(Rect rect)
    {
        //读取缓存区图像
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height);//为截屏缓存创建一个纹理
        // ReadPixels copies from the current render target into the texture at (0,0), so pixels
        // read before the frame is drawn may not show it. A failure is only logged, and the
        // texture is returned anyway; the caller owns it and must Destroy it.
        try
        {
            screenShot.ReadPixels(rect, 0, 0);//把读取的屏幕数据存储到Texture2D里面去
            screenShot.Apply();//将所有改变应用到纹理上，并可以选择地更新mipmaps
        }
        catch (UnityException e)
        {
            Debug.Log(e);
        }

        return screenShot;
    }

    /// <summary>
    /// 截图保存到图片
    /// </summary>
    /// <param name="fileName">路径+文件名</param>
    public static IEnumerator SaveScreenShot(string fileName, int quality = 75)
    {
        // Waiting for the end of the frame lets rendering finish before the screen is read, so
        // this must be started as a coroutine.
        yield return new WaitForEndOfFrame();
        Texture2D t2d = GetScreenTextureByRect(new Rect(0, 0, Screen.width, Screen.height));

        //存储图片
        File.WriteAllBytes(fileName, t2d.EncodeToJPG(quality));//对上面创建的Texture2D进行EncodeToJPG()编码并存储到指定文件中
        // Unity textures are not freed with the managed reference, so this one is destroyed as
        // soon as it has been encoded.
        UnityEngine.Object.Destroy(t2d);
        Debug.Log("截图已保存至：" + fileName);
    }

    /// <summary>
    /// 获取屏幕某点的RGB颜色
    /// </summary>
    /// <param name="loc"></param>
    /// <returns></returns>
    public static Color GetScreenPointColor(Location loc)
    {
        Texture2D screenShot = GetScreenTextureByRect(new Rect(0, 0, Screen.width, Screen.height));
        // GetPixel counts from the bottom-left corner, as screen coordinates do. The full-screen
        // capture is destroyed after this one pixel is read.
        Color pointColor = screenShot.GetPixel(loc.x, loc.y);
        UnityEngine.Object.Destroy(screenShot);
        return pointColor;
    }

    /// <summary>
    /// 创建滑动条
    /// </summary>
    /// <param name="position"></param>
    /// <param name="minValue"></param>
    /// <param name="maxValue"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static CustomSlider CreateSlider(string sliderName, Vector3 position, float minValue, float maxValue, float initialValue = 0, Transform parent = null)
    {
        // Each Create helper follows the same order: instantiate the prefab from PrefabRepertory,
        // fall back to ComponentEditPanel as the parent, set the parent, call Reset, and then set
        // a local position measured from that parent. ComponentEditPanel.instance must exist
        // whenever parent is null.
        GameObject sliderObj = GameObject.Instantiate(PrefabRepertory.instance.customSlider);
        CustomSlider slider = sliderObj.GetComponent<CustomSlider>();
        if (parent == null)
        {
            parent = ComponentEditPanel.instance.transform;
        }
        sliderObj.transform.SetParent(parent);
        sliderObj.transform.Reset();
        sliderObj.transform.localPosition = position;
        slider.sliderName = sliderName;
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        slider.value = initialValue;
        return slider;
    }

    /// <summary>
    /// 创建输入框
    /// </summary>
    /// <param name="position"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static InputField CreateInputField(string name, Vector3 position, Transform parent)
    {
        GameObject inputFieldObj = GameObject.Instantiate(PrefabRepertory.instance.standInputField);
        InputField inputField = inputFieldObj.GetComponent<InputField>();
        if (parent == null)
        {
            parent = ComponentEditPanel.instance.transform;
        }
        inputFieldObj.transform.SetParent(parent);
        inputFieldObj.transform.Reset();
        inputFieldObj.transform.localPosition = position;
        // The name is shown as placeholder text rather than as a label, so the prefab's
        // placeholder must carry a Text component.
        Text placeHolderText = inputField.placeholder.GetComponent<Text>();
        placeHolderText.text = name;
        return inputField;
    }

    /// <summary>
    /// 创建一个自定义的开关
    /// </summary>
    /// <param name="position"></param>
    /// <param name="isOn"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static CustomToggle CreateToggle(string toggleName, Vector3 position, bool isOn, Transform parent)
    {
        GameObject toggleObj = GameObject.Instantiate(PrefabRepertory.instance.customToggle);
        CustomToggle toggle = toggleObj.GetComponent<CustomToggle>();
        if (parent == null)
        {
            parent = ComponentEditPanel.instance.transform;
        }
        toggleObj.transform.SetParent(parent);
        toggleObj.transform.Reset();
        toggleObj.transform.localPosition = position;
        toggle.isOn = isOn;
        toggle.toggleName = toggleName;
        return toggle;
    }

    /// <summary>
    /// 创建一个自定义的按钮
    /// </summary>
    /// <param name="buttonName">按钮名称</param>
    /// <param name="position">按钮位置</param>
    /// <param name="parent">父节点</param>
    /// <returns></returns>
    public static CustomButton CreateButton(string buttonName, Vector3 position, Transform parent)
    {
        GameObject buttonObj = GameObject.Instantiate(PrefabRepertory.instance.customButton);
        CustomButton button = buttonObj.GetComponent<CustomButton>();
        if (parent == null)
        {
            parent = ComponentEditPanel.instance.transform;
        }
        buttonObj.transform.SetParent(parent);
        buttonObj.transform.Reset();
        buttonObj.transform.localPosition = position;
        button.buttonName = buttonName;
        return button;
    }

    /// <summary>
    /// 创建一个自定义的下拉菜单
    /// </summary>
    /// <param name="title">标题</param>
    /// <param name="position">位置</param>
    /// <param name="values">值列表</param>
    /// <param name="initialIndex">初始值</param>
    /// <param name="parent">父节点</param>
    /// <returns></returns>
    public static Dropdown CreateDropdown(string title, Vector3 position, List<string> values, int initialIndex = 0, Transform parent = null)
    {
        GameObject dropdownParentObj = GameObject.Instantiate(PrefabRepertory.instance.customDropdown);
        if (parent == null)
        {
            parent = ComponentEditPanel.instance.transform;
        }
        // The title lives on a child named "Title" under the prefab root, while the Dropdown
        // itself is found among the children.
        dropdownParentObj.transform.Find("Title").GetComponent<Text>().text = title;
        dropdownParentObj.transform.SetParent(parent);
        dropdownParentObj.transform.Reset();
        dropdownParentObj.transform.localPosition = position;
        Dropdown dropdown = dropdownParentObj.GetComponentInChildren<Dropdown>();
        // The prefab's own options are cleared so the list holds exactly values. initialIndex
        // indexes into that list, and RefreshShownValue updates the caption.
        dropdown.ClearOptions();
        dropdown.AddOptions(values);
        dropdown.value = initialIndex;
        dropdown.RefreshShownValue();
        return dropdown;
    }

    /// <summary>
    /// 创建一个自定义UI控制器
    /// </summary>
    /// <returns></returns>
    public static CustomUIController CreateCustomUiController()
    {
        GameObject controllerObj = GameObject.Instantiate(PrefabRepertory.instance.customUIController);
        CustomUIController controller = controllerObj.GetComponent<CustomUIController>();
        // Unlike the other helpers, this one accepts a missing panel and then leaves the
        // controller without a parent. Its position is a fixed offset of 150 units below the
        // origin.
        if (ComponentEditPanel.instance != null)
        {
            controller.transform.SetParent(ComponentEditPanel.instance.transform);
        }
        controller.transform.Reset();
        controller.transform.localPosition = new Vector3(0, -150, 0);
        return controller;
    }

    /// <summary>
    /// 获取文件的MD5码
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string GetFileMD5Code(string fileName)
    {
        string MD5Code = string.Empty;
        try
        {
            // FileMode.Open needs the file to exist. Any failure, including a missing file, is
            // logged, and the empty string is returned instead of throwing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
            {
                byte[] fileMD5;
                using (MD5 md5 = MD5.Create())
                    fileMD5 = md5.ComputeHash(fs);

                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < fileMD5.Length; i++)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 16-byte hash
                    // becomes 32 characters. GetBytesMD5 uses the same format, so the two results
                    // can be compared as strings.
                    strB.Append(fileMD5[i].ToString("x2"));
                }
                MD5Code = strB.ToString();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("GetFileMD5Code() fail,error:" + e.Message);
        }
        return MD5Code;
    }

    /// <summary>
    /// 获取字节流的MD5码
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static string GetBytesMD5(byte[] bytes)
    {
        byte[] bytesMD5;
        using (MD5 md5 = MD5.Create())
            bytesMD5 = md5.ComputeHash(bytes);

        StringBuilder strB = new StringBuilder();
        for (int i = 0; i < bytesMD5.Length; i++)
        {
            strB.Append(bytesMD5[i].ToString("x2"));
        }

        return strB.ToString();
    }

    public static string GetHtmlColorString(string str, Color color)
    {
        StringBuilder sb = new StringBuilder();
        // The result is a rich-text tag such as "<color=#" + hex + ">5</color>", where the hex
        // digits come from the ToHexString extension.
        sb.Append("<color=#");
        sb.Append(color.ToHexString());
        sb.Append(">");
        sb.Append(str);
        sb.Append("</color>");
        return sb.ToString();
    }

    public static int ColorToInt(Color c)
    {
        int result = 0;
        // The channels are packed as RRGGBBAA, each scaled from 0–1 to 0–255 and rounded. Because
        // red is in the top byte, a red value of 128 or more sets the sign bit, so opaque white
        // gives -1.
        result |= Mathf.RoundToInt(c.r * 255f) << 24;
        result |= Mathf.RoundToInt(c.g * 255f) << 16;
        result |= Mathf.RoundToInt(c.b * 255f) << 8;
        result |= Mathf.RoundToInt(c.a * 255f);

        return result;
    }

    public static string DecimalToHex(long num)
    {
        // Masking keeps the low 32 bits, so a negative int from ColorToInt prints as its unsigned
        // pattern: -1 gives "FFFFFFFF" and 255 gives "000000FF".
        num &= 0xFFFFFFFF;
        return num.ToString("X8");
    }

    /// <summary>
    /// 计算某点到某线段所在的直线的最近距离
    /// </summary>
    /// <param name="point"></param>
    /// <param name="linePoint1"></param>
    /// <param name="linePoint2"></param>
    /// <returns></returns>
    public static float DisPoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
    {
        // This uses Pythagoras on the offset from linePoint1: its squared length minus the squared
        // length of its projection onto the line leaves the perpendicular part. For point (1,3,0)
        // and a line through (0,0,0) and (4,0,0), the projection is (1,0,0) and the result is
        // sqrt(10 - 1) = 3. The line extends beyond both points. If the two points coincide,
        // Vector3.Project returns zero and the result is simply the distance to linePoint1.
        Vector3 a = point - linePoint1;
        Vector3 b = linePoint2 - linePoint1;
        Vector3 project = Vector3.Project(a, b);
        float distance = Mathf.Sqrt(Mathf.Pow(a.magnitude, 2) - Mathf.Pow(project.magnitude, 2));
        return distance;
    }

    /// <summary>
    /// Second转换为HH:MM:SS字符串
    /// </summary>
    /// <param name="second"></param>
    /// <returns></returns>
    public static string SecondToHMSString(int second)
    {
        // Only the Hours, Minutes and Seconds components are used, with no zero padding: 3725
        // gives "1:2:5". Whole days are dropped, so 90000 gives "1:0:0".
        System.TimeSpan t = new System.TimeSpan(0, 0, second);
        string tstr = t.Hours + ":" + t.Minutes + ":" + t.Seconds;
        return tstr;
    }

    public static Color GetPingColor(int ping)
    {
        Color result = Color.green;
        // Below 100 is green, 100 to 299 is yellow, and 300 or more is red. Negative values also
        // count as green.
        if (ping < 100)
        {
            result = Color.green;
        }
        else
        {
            if (ping < 300)
            {
                result = Color.yellow;
            }
            else
            {
                result = Color.red;
            }
        }

        return result;
    }


    public static string GetPingString(int ping)
    {
        Color color = GetPingColor(ping);
        // For example, 150 becomes "150" wrapped in a yellow color tag.
        string s = CommonTools.GetHtmlColorString(ping.ToString(), color);
        return s;
    }

    /// <summary>
    /// 获取一个随机方向
    /// </summary>
    /// <returns></returns>
    public static Direction GetRandomDirection()
    {
        Direction direction = Direction.Right;
        // The integer overload of Random.Range excludes its upper bound, so only the enum values
        // 0, 1 and 2 are returned, each equally likely. The Right default is always overwritten.
        direction = (Direction)UnityEngine.Random.Range(0, 3);
        return direction;
    }

    public static string[] GetL10NParts(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new string[0];
        }

        // The text is split around bracketed letter-or-digit tokens, and the tokens are dropped:
        // "Hi [p0] there" gives {"Hi ", " there"}. Empty brackets also match. Text that starts or
        // ends with a token yields an empty first or last part.
        return Regex.Split(text, "\\[[a-zA-Z0-9]*\\]");
    }
    /// <summary>
    /// 获取StreamingAssets目录文件，Android平台无法使用file:///方法，只能采用www服务
    /// </summary>
    /// <param name="path"></param>
    /// <param name="error"></param>
    /// <returns></returns>
    public static string ReadTextAndroid(string path, out string error)
    {
        WWW data = new WWW(path);
        while (!data.isDone) { }//不知道为什么，使用协程无法完成任务，只能阻塞完成该任务
        // WWW leaves error null on success, so callers should check it before trusting the text.
        error = data.error;

        string text = data.text;
        return text;
    }

    public static string ReadJsonAndroid(string path, out string error)
    {
        // Unlike ReadTextAndroid, this decodes the raw bytes as UTF-8. A byte-order mark survives
        // that decoding as U+FEFF, so it can be trimmed from the front.
        WWW data = new WWW(path);
        while (!data.isDone) { }//不知道为什么，使用协程无法完成任务，只能阻塞完成该任务
        error = data.error;

        //跳过文件头（有的话）读取Json文本
        string text = System.Text.Encoding.UTF8.GetString(data.bytes).TrimStart('\uFEFF');
        return text;
    }

    /// <summary>
    /// 根据设备查看最大支持的宽度分辨率
    /// </summary>
    /// <param name="targetWidth"></param>
    public static string AdjustResolutionWithWidth(int targetWidth)
    {
        // The original size is captured before SetResolution so the returned text can report both
        // sizes.
        var originWidth = Screen.width;
        var originHeight = Screen.height;
        var screenRatio = (float)Screen.width / Screen.height;

        // Width is capped at targetWidth, and height is scaled by the current aspect ratio and
        // truncated. A 2400x1080 screen with a target of 1920 becomes about 1920x864, while a
        // narrower screen keeps its size.
        var width = Screen.width > targetWidth ? targetWidth : Screen.width;
        var height = Screen.width > targetWidth ? (int)(targetWidth / screenRatio) : Screen.height;
        // The third argument requests fullscreen.
        Screen.SetResolution(width, height, true);

        return string.Format("From:({0},{1}) to ({2},{3}),currentResolution:{4}, aspect ratio:{5}", originWidth, originHeight, width, height, Screen.currentResolution, screenRatio);
    }
}
