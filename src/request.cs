namespace QuataVik
{
    /// <summary>
    /// 登录请求
    /// </summary>
    public class LoginRequest
    {
        /// <summary>
        /// 功能ID
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// 设置功能ID
        /// </summary>
        public LoginRequest()
        {
            // The function id is fixed here, so callers never set it. Only packetId has to be
            // filled in to pair this request with its answer.
            this.function = FunctionId.FunctionId_Login;
        }

        /// <summary>
        /// 包ID
        /// 将请求与应答匹配
        /// </summary>
        public int      packetId { get; set; }

        /// <summary>
        /// 登录账号
        /// </summary>
        public string   account { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string   password { get; set; }
    }

    /// <summary>
    /// 登录应答
    /// </summary>
    public class LoginAnswer
    {
        /// <summary>
        /// 设置功能ID
        /// </summary>
        public LoginAnswer()
        {
            // Newtonsoft.Json calls this constructor and then overwrites function with any value
            // present in the message. The form treats a null error as success and reads sessionId
            // only when the error is CAPTCHA_REQUIRED.
            this.function = FunctionId.FunctionId_Login;
        }

        /// <summary>
        /// 功能ID
        /// </summary>
        public FunctionId   function { get; set; }

        /// <summary>
        /// 包ID
        /// 将请求与应答匹配
        /// </summary>
        public int          packetId { get; set; }

        /// <summary>
        /// 登录账号
        /// </summary>
        public string       account { get; set; }

        /// <summary>
        /// 会话ID
        /// 用于校验验证码
        /// </summary>
        public string       sessionId { get; set; }

        /// <summary>
        /// 检错信息
        /// </summary>
        public ErrorAnswer  error { get; set; }
    }

    /// <summary>
    /// 验证码请求
    /// </summary>
    public class CaptchaRequest
    {
        /// <summary>
        /// 功能ID
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// 设置功能ID
        /// </summary>
        public CaptchaRequest()
        {
            // No range check is made on width or height here. The preset id marks this as a
            // captcha image request.
            this.function = FunctionId.FunctionId_GetCaptcha;
        }

        /// <summary>
        /// 包ID
        /// 将请求与应答匹配
        /// </summary>
        public int      packetId { get; set; }

        /// <summary>
        /// 会话ID
        /// </summary>
        public string   sessionId { get; set; }

        /// <summary>
        /// 验证码图片宽度
        /// </summary>
        public double   width { get; set; }

        /// <summary>
        /// 验证码图片高度
        /// </summary>
        public double   height { get; set; }
    }

    /// <summary>
    /// 验证码应答
    /// </summary>
    public class CaptchaAnswer
    {
        /// <summary>
        /// 设置功能ID
        /// </summary>
        public CaptchaAnswer()
        {
            // When error is set, imgBase64 should not be relied on. The default function id
            // matches the request type.
            this.function = FunctionId.FunctionId_GetCaptcha;
        }

        /// <summary>
        /// 功能ID
        /// </summary>
        public FunctionId   function { get; set; }

        /// <summary>
        /// 包ID
        /// 将请求与应答匹配
        /// </summary>
        public int          packetId { get; set; }

        /// <summary>
        /// 验证码图片数据（Base64编码格式）
        /// </summary>
        public string       imgBase64 { get; set; }

        /// <summary>
        /// 检错信息
        /// </summary>
        public ErrorAnswer  error { get; set; }
    }

    /// <summary>
    /// 验证码校验请求
    /// </summary>
    public class VerifyCaptchaRequest
    {
        /// <summary>
        /// 功能ID
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// 设置功能ID
        /// </summary>
        public VerifyCaptchaRequest()
        {
            // sessionId is the id the form keeps from a CAPTCHA_REQUIRED login answer or from a
            // failed check's nextSessionId.
            this.function = FunctionId.FunctionId_VerifyCaptcha;
        }

        /// <summary>
        /// 包ID
        /// 将请求与应答匹配
        /// </summary>
        public int      packetId { get; set; }

        /// <summary>
        /// 会话ID
        /// </summary>
        public string   sessionId { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string   code { get; set; }
    }

    /// <summary>
    /// 验证码校验应答
    /// </summary>
    public class VerifyCaptchaAnswer
    {
        /// <summary>
        /// 设置功能ID
        /// </summary>
        public VerifyCaptchaAnswer()
        {
            // nextSessionId is read only when error is set. The form keeps its current id if this
            // comes back empty.
            this.function = FunctionId.FunctionId_VerifyCaptcha;
        }

        /// <summary>
        /// 功能ID
        /// </summary>
        public FunctionId   function { get; set; }

        /// <summary>
        /// 包ID
        /// 将请求与应答匹配
        /// </summary>
        public int          packetId { get; set; }

        /// <summary>
        /// 下一个会话ID
        /// </summary>
        public string       nextSessionId { get; set; }

        /// <summary>
        /// 检错信息
        /// </summary>
        public ErrorAnswer  error { get; set; }
    }
}
