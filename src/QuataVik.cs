/*
 * Provides one static access point for the add-in object, its control factory and the ribbon and
 * form-region collections, and declares the shared constants and callback signatures for the
 * add-in's request and notification traffic. The constants cover request ids, update and error
 * codes, and Win32 file and pipe values. Globals accepts ThisAddIn and Factory once each. It then
 * builds Ribbons from Factory and FormRegions from ThisAddIn on first read and caches them. Both
 * setters must therefore run before either collection property is first read. The enums and
 * delegates hold no state; they only fix the numeric values and callback shapes that both sides of
 * a call must agree on.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
namespace QuataVik {
    /// <summary>
    ///   Defines wrappers for all global variables in this add-in and gives you
    ///   a single object to access the set of variables and all Factory instances for this add-in.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    internal sealed partial class Globals {
        
        /// <summary>
        /// The private constructor stops anyone from creating an instance, so every member is
        /// reached through the type itself.
        /// </summary>
        private Globals() {
        }
        
        /// <summary>
        /// Stays null until Ribbons is first read. After that it holds that collection for the rest
        /// of the process, even if the factory it came from is later replaced.
        /// </summary>
        private static ThisRibbonCollection _ThisRibbonCollection;
        
        /// <summary>
        ///   Gets the ThisAddIn instance for this add-in.
        /// </summary>
        internal static ThisAddIn ThisAddIn {
            // Returns null until the setter has stored an instance.
            get {
                return global::QuataVik.Globals._ThisAddIn;
            }
            // The property can be written only once. Any second assignment throws
            // NotSupportedException, even when the value is the same object. Assigning null while
            // the field is still empty leaves it empty, so a later real assignment still succeeds.
            set {
                if ((global::QuataVik.Globals._ThisAddIn == null)) {
                    global::QuataVik.Globals._ThisAddIn = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        
        /// <summary>
        ///   Gets the Factory instance for this add-in that can be used to access
        ///   the run time instances of controls in your project items.
        /// </summary>
        internal static Microsoft.Office.Tools.Outlook.Factory Factory {
            // Returns null until the setter has stored a factory, and Ribbons depends on that.
            get {
                return global::QuataVik.Globals._factory;
            }
            // Same write-once rule as ThisAddIn: the first non-null value sticks and any later
            // assignment throws NotSupportedException.
            set {
                if ((global::QuataVik.Globals._factory == null)) {
                    global::QuataVik.Globals._factory = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Builds the collection lazily from the stored factory. The factory is cast to the base
        /// Microsoft.Office.Tools.Factory so that GetRibbonFactory can be called. If Factory has
        /// not been set yet, the cast yields null and the call throws NullReferenceException, so
        /// reading this property needs Factory assigned first.
        /// </summary>
        internal static ThisRibbonCollection Ribbons {
            get {
                if ((_ThisRibbonCollection == null)) {
                    _ThisRibbonCollection = new ThisRibbonCollection(((Microsoft.Office.Tools.Factory)(global::QuataVik.Globals._factory)).GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
        
        /// <summary>
        /// Built lazily from ThisAddIn.GetFormRegions() on first read. This requires ThisAddIn to
        /// be assigned first; otherwise the call on a null reference throws.
        /// </summary>
        internal static ThisFormRegionCollection FormRegions {
            get {
                if ((_ThisFormRegionCollection == null)) {
                    _ThisFormRegionCollection = new ThisFormRegionCollection(global::QuataVik.Globals.ThisAddIn.GetFormRegions());
                }
                return _ThisFormRegionCollection;
            }
        }
    }
}
/// <summary>
/// Values are sequential ids, not single bits, so a bitwise OR can land on another member. For
/// example, ExitServer (1) | RestartServer (2) gives 3, which is Update. Compare these ids with
/// equality only.
/// </summary>
[System.Flags]
public enum FunctionId
{
    FunctionId_ExitServer = 1,
    FunctionId_RestartServer = 2,
    FunctionId_Update = 3,

    /// <summary>
    /// Requests are numbered from 10 upward, leaving 4 to 9 unused between the server-control ids
    /// and the SDK calls.
    /// </summary>
    FunctionId_InitSDK = 10,
    FunctionId_Login = 11,
    FunctionId_Organization = 12,
    FunctionId_SearchContact = 13,
    FunctionId_SearchContactEx = 14,
    FunctionId_CheckUpdate = 15,
    FunctionId_Feedback = 16,
    FunctionId_GetCaptcha = 17,
    FunctionId_VerifyCaptcha = 18,
    FunctionId_AddContact = 19,
    FunctionId_AddContacts = 20,
    FunctionId_UpdateContact = 21,
    FunctionId_DeleteContact = 22,

    FunctionId_DownloadCalendarICS = 23,
    FunctionId_UpdateCalendarICS = 24,
    FunctionId_DeleteCalendar = 25,

    FunctionId_GetContactDisplayName = 26,

    FunctionId_GetAlterMailList = 27,
    FunctionId_GetCompanyContact = 28,

    FunctionId_GetAvatarUrl = 29,

    FunctionId_WriteInLog = 30,

    FunctionId_UpdateFolder = 31,

    FunctionID_GetCompanyNavData = 32,

    // notifications
    FunctionId_SubFolder = 100,
    /// <summary>
    /// From 100 upward, subscribe and unsubscribe ids come in adjacent pairs, for example
    /// SubContact 103 with UnsubContact 104. A refresh id follows the folder, contact and calendar
    /// pairs.
    /// </summary>
    FunctionId_UnsubFolder = 101,
    FunctionId_RefreshAllFolder = 102,
    FunctionId_SubContact = 103,
    FunctionId_UnsubContact = 104,
    FunctionId_RefreshAllContactInFolder = 105,

    FunctionId_SubCalendar = 106,
    FunctionId_UnsubCalendar = 107,
    FunctionId_RefreshAllCalendarInFolder = 108,

    FunctionId_SubFullSyncNotify = 109,
    FunctionId_UnsubFullSyncNotify = 110,

    FunctionId_SubUserSessionExpired = 111,
    FunctionId_UnsubUserSessionExpired = 112,
};
namespace QuataVik
{
    /// <summary>
    /// Although marked Flags, FORCEUPDATE | UPDATE equals 3, which is SUGGESTUPDATE. A status must
    /// therefore be tested with equality, not HasFlag. HasFlag(UPDATE) is true for both FORCEUPDATE
    /// and SUGGESTUPDATE? No: it is true for SUGGESTUPDATE (3) but not for FORCEUPDATE (2).
    /// </summary>
    [Flags]
    public enum AppUpdateStatus
    {
        // 无需更新
        NOUPDATE = 0,

        // 显示更新对话诧
        UPDATE = 1,

        // 强制更新  >= minVersion 且小于 currentVersion 会强制更新
        FORCEUPDATE = 2,

        // 提示更新 >= 最新版本，< 最小版本提示用户下载，用户可以不下载。
        SUGGESTUPDATE = 3

    };

    public enum BLCalendarType
    {
        /// <summary>
        /// Mail reminders use -1, outside the 0 to 3 run of the other calendar types, so a check
        /// for non-negative values excludes them.
        /// </summary>
        BLCalendarTypeMailRemind = -1,
        BLCalendarTypeSchedule = 0,
        BLCalendarTypeInvitation = 1,
        BLCalendarTypeReply = 2,
        BLCalendarTypeCancel = 3
    };

    /// <summary>
    /// Scopes are single bits meant to be ORed together. For example, Name (1) | Email (8) gives 9.
    /// All is 0xFF, which sets every defined bit plus three unused higher ones. The enum has no
    /// Flags attribute, so ToString on a combination prints the number, not the member names.
    /// </summary>
    public enum BLContactSearchScope
    {
        BLContactSearchScopeForName = 1,
        BLContactSearchScopeForPinYinName = 2,
        BLContactSearchScopeForJianPinName = 4,
        BLContactSearchScopeForEmail = 8,
        BLContactSearchScopeForExtendEmail = 16,
        BLContactSearchScopeForAll = 0xFF
    };


    /// <summary>
    /// Folder types are grouped by numeric range: mail folders 0 to 10, contact folders 100 to 106,
    /// calendar folders 200 to 203, notice and message 300 to 301, domain, group and member 400 to
    /// 402, and signature 500. Unknown is -1. A range check on the value tells which group a folder
    /// belongs to.
    /// </summary>
    public enum BLFolderType
    {
        FolderTypeUnknown = -1,
        FolderTypeInbox = 0,
        FolderTypeRecent = 1,
        FolderTypeFlag = 2,
        FolderTypeDraft = 3,
        FolderTypeSent = 4,
        FolderTypeTrash = 5,
        FolderTypeSpam = 6,
        FolderTypeOutbox = 7,
        FolderTypeUserDefineMail = 8,
        FolderTypeMailInComposing = 9,
        FolderTypeLocalSearch = 10,

        FolderTypeDefaultContact = 100,
        FolderTypeRecentContact = 101,
        FolderTypeBlacklist = 102,
        FolderTypeSelf = 103,
        FolderTypeUserDefineContact = 104,
        FolderTypeLocalStarContact = 105,
        FolderTypeLocalOrganizationContact = 106,

        FolderTypeLocalDefaultCalendar = 200,
        FolderTypeCalendarFromMail = 201,
        FolderTypeCalendarToBeDeleted = 202,
        FolderTypeLocalUserDefineCalendar = 203,

        FolderTypeDefaultNotice = 300,
        FolderTypeDefaultMessage = 301,
        FolderTypeDefaultDomain = 400,
        FolderTypeDefaultGroup = 401,
        FolderTypeDefaultMember = 402,
        FolderTypeSignature = 500
    };

    /// <summary>
    /// Despite the name, these are sequential values 1 to 9 rather than bits, so they identify one
    /// kind of entry each and should not be combined.
    /// </summary>
    public enum BLKeyValueFlag
    {
        BLKeyValueFlagEmail = 1,
        BLKeyValueFlagPhone = 2,
        BLKeyValueFlagAddress = 3,
        BLKeyValueFlagDate = 4,
        BLKeyValueFlagWork = 5,
        BLKeyValueFlagIM = 6,
        BLKeyValueFlagCommunity = 7,
        BLKeyValueFlagHome = 8,
        BLKeyValueFlagPhoneExt = 9
    };

    /// <summary>
    /// Codes are grouped by range: 0 to 24 general and transport errors, 100 to 119 authentication,
    /// 200 to 258 business errors, and 300 as a catch-all. Callers can classify an error by which
    /// range it falls in.
    /// </summary>
    public enum ErrorType
    {
        /** 无错误 */
        NO_ERROR = 0,
        /** 本地未知异常 */
        LOCAL_UNHANDLED = 1,
        /** 返回数据格式错误或无第三方认证 */
        INVALID_FORMATOF_RESPONSEDATA = 2,
        /** 第三方认证不通过 */
        NETWORK_AUTHENTICATION = 3,
        /** 手机未接入网络 */
        NETWORK_DISCONNECT = 4,
        /** 本地手功取消了请求 */
        NETWORK_REQUESTCANCELED = 5,
        /** 请求网络超时异常 */
        NETWORK_REQUEST_TIMEOUT = 6,
        /** 请求参数格式异常,本地错误或服务器格式变更 */
        INVALID_REQUESTPARAMS = 7,
        /** 应用程序合法性验证失败 */
        INVALID_APPCERTIFICATE = 8,
        /** HTTP服务异常 */
        HTTP_SERVER_EXCEPTION = 9,
        /** 文件流错误 */
        FILE_STREAM_ERROR = 10,
        /** 访问Token失效 */
        FILE_ACCESS_TOKEN_INVALID = 11,
        /** 使用的USER_ID和TOKEN不对应 */
        FILE_ACCESS_USER_INVALID = 12,
        /** 文件没找到*/
        FILE_NOT_FOUND_X = 13,
        /** 系统未知错误 */
        SERVER_UNHANDLED = 14,
        /** 请求格式错误*/
        INVALID_FORMATOF_REQUESTDATA = 15,
        /** 系统过载错误*/
        SERVER_EXCEPTION = 16,

        /** 该API未在服务器上注册*/
        SERVICE_NOTFOUND = 17,

        SERVER_RPC_EXCEPTION = 18,
        SERVERRPC_ILLEGAL_RESPONSE = 19,
        SERVER_INPUT_PARAM = 20,
        TIMESTAMP_VERIFY_FAIL = 21,
        REQUEST_ILLEGAL_MODIFIED = 22,
        APP_VERSION_INFO_NOT_FOUND = 23,
        REQUEST_SIGN_CHECK_FAIL = 24,

        /// <summary>
        /// Starts the authentication range; the specific authentication errors follow from 101.
        /// </summary>
        Auth_BASE_ERROR = 100,
        /** session无效*/
        INVALID_SESSION = 101,
        /** session已经过期*/
        EXPIRED_SESSION = 102,
        /** 登录密码错误*/
        LOGIN_FAILED_ACCOUNT_PASSWORD = 103,
        /** 登录用户名错误*/
        LOGIN_FAILED_ACCOUNT_NAME = 104,
        /** 用户状态暂时不可用*/
        LOGIN_FAILED_ACCOUNT_STATUS_ERROR = 105,
        /** 用户被冻结*/
        LOGIN_FAILED_ACCOUNT_LOCKED = 106,
        /** 获取验证码时非法的手机号码*/
        GET_CHECKCODE_FAILED_INVALID_PHONENUMBER = 107,
        /** 获取验证码次数过多*/
        GET_CHECKCODE_FAILED_TOO_OFTEN = 108,
        /** 重设密码时input参数异常* */
        RESET_PASSWORD_FAILED_INVALID_PASSWORD = 109,
        /** 验证码错误*/
        ACTIVATE_FAILED_CHECKCODE = 110,
        /** 开户时*/
        ACCOUNT_ALREADY_EXIST = 111,
        UPDATE_PROFILE_FAILED = 112,

        CAPTCHA_REQUIRED = 113,
        VERIFY_CAPTCHA_FAILED = 114,
        RENEW_SESSION_FAILED_INVALID_CERTIFICATE = 115,
        RENEW_SESSION_FAILED_EXPIRED_CERTIFICATE = 116,
        AVAILABLE_ROLE_NOT_FOUND = 117,
        CURRENT_ROLE_NOT_AVAILABLE = 118,
        LOGIN_INVALID_AUTHENTICATION = 119,

        /// <summary>
        /// Starts the business range; the specific business errors follow from 201.
        /// </summary>
        BizCommon_BASE_ERROR = 200,
        /** 创建讨论组量超限*/
        GROUP_COUNT_EXCEED_THE_LIMIT = 201,
        /** 每个讨论组可以加入的人数超限*/
        GROUP_MEMBER_COUNT_EXCEED_THE_LIMIT = 202,
        /** email*/
        MAIL_ALREADY_DELETED = 203,
        FOLDER_ALREADY_DELETED = 204,
        MAIL_NOT_EXISTED = 205,

        /** 便签参数形式异常( 可能是客户端直接调用 OpenAPI     ) * */
        NOTE_PARAM_ERROR = 206,
        /** key or id 数据错误( 根据key或者id操作便签时,可能是客户端直接调用OpenAPI)* */
        NOTE_UNKNOWN = 207,
        /** 便签不存在* */
        NOTE_NOTEXIST = 208,
        /** 便签目录不存在* */
        NOTE_FOLDER_NOT_EXIST = 209,
        /** 方便签夹禁止更新(系统默认文件夹)* */
        NOTE_FOLDER_CANNOT_UPDATE = 210,
        /** 方便签夹禁止删除(系统默认文件夹等)* */
        NOTE_FOLDER_CANNOT_DELETE = 211,
        /** 查询失败! 一般是编辑框中有 ' " 等特殊单词    * */
        QUERY_FAILED = 212,
        TASK_CANCELED = 213,
        TASK_CANCELED_BY_SLOT_DEPENDENCY = 214,
        TASK_MERGED = 215,
        TASK_PAUSED = 216,
        ATTACHMENT_NOT_EXIST = 217,
        UPDATE_TASK_PARTENER_MISSING = 218,
        // 没有权限获取当前人通讯录
        REQUEST_CONTACTS_PERMISSION_DENIED = 219,
        // 没有权限获取当前人日历
        REQUEST_CALENDAR_PERMISSION_DENIED = 220,
        ACCOUNT_NOT_EXIST = 221,
        NOT_IN_CONVERSATION = 222,
        // 因附件异常而导致发送的邮件超大
        MAIL_TOOLARGE_TO_SEND = 223,

        SDK_EXIT = 224,
        /** 批量操作中某些item失败, 先直接沿用1399原来的错误码 */
        BATCH = 225,
        /////////////// ITEMS_UPDATE项目的1201编码部分 ////////////////////////////////////
        V1_ITEMS_UPDATE_1201 = 226,
        /** 起始标记. 注意: 不是错误码 * */
        V1_ITEMS_UPDATE_CODE_BEGIN = 227,
        /** 以下两个错误码暂时不一样, 因为当前(V1)逻辑对应的返回不同(目前返回true, V2返回1208)*/
        V1_ITEMS_UPDATE_USER_EXIT_GROUP = 228,
        /// <summary>
        /// Taken together with the begin and end markers at 227 and 249, a code strictly between
        /// them (228 to 248) is one of the specific item-update errors.
        /// </summary>
        V1_ITEMS_UPDATE_MAILID_NOT_EXIST = 229,
        V1_ITEMS_UPDATE_FOLDERID_NOT_EXIST = 230,
        V1_ITEMS_UPDATE_RECIPIENT_UNAVAILABLE = 231,
        V1_ITEMS_UPDATE_ATTACHMENT_ILLEGAL = 232,
        V1_ITEMS_UPDATE_SENDER_STATE_ABNORMAL = 233,
        V1_ITEMS_UPDATE_SENDER_ILLEGAL = 234,
        V1_ITEMS_UPDATE_TARGET_ALREADY_EXIST = 235,
        V1_ITEMS_UPDATE_CREATORID_ILLEGAL = 236,
        V1_ITEMS_UPDATE_PARMISMATCH = 237,
        V1_ITEMS_UPDATE_GROUP_NOT_EXIST = 238,
        /** 没有权限修改共享日历*/
        V1_ITEMS_UPDATE_SHARED_CALENDAR_NO_PERMISSION = 239,
        /** 尝试修改共享日历的folderId和共享日历Id不匹配*/
        V1_ITEMS_UPDATE_SHARED_CALENDAR_FOLDERID_MISMATCH = 240,
        /** 指定的日程不存在*/
        V1_ITEMS_UPDATE_CALENDAR_NOT_EXIST = 241,
        /** 下载网盘附件失败*/
        V1_ITEMS_UPDATE_DOWNLOAD_CLOUD_ATTACH_FAIL = 242,
        /** 上传网盘附件失败*/
        V1_ITEMS_UPDATE_UPLOAD_CLOUD_ATTACH_FAIL = 243,
        /** 附件超过最大限制*/
        V1_ITEMS_UPDATE_MAIL_ATTACHMENTS_EXCEEDSIZE = 244,
        /** 网盘获取文件附件token失败*/
        V1_ITEMS_UPDATE_MAIL_DOWNLOAD_CLOUD_FILE_FAIL_AS_TOKEN = 245,
        /** 收件人状态异常*/
        V1_ITEMS_UPDATE_RECEIVER_STATUS_UNNORMAL = 246,
        /** 上传网盘文件失败, 超出文件大小*/
        V1_ITEMS_UPDATE_UPLOAD_CLOUD_FILE_LIMITSTRE = 247,
        /** 发送邮件大小超出限制大小*/
        V1_ITEMS_UPDATE_MAIL_EXCEEDSIZE = 248,
        /** 结束标记*/
        V1_ITEMS_UPDATE_CODEEND = 249,
        /** ITEMS_UPDATE项目的默认编码*/
        V1_ITEMS_UPDATE_UNKNOWN = 250,

        ////////////////////////////////orm////////////////////////////////////////////////////
        DELETE_FOLDER_FAIL_CONTAIN_SUBITEMS = 251,

        ///////////////////////////////other////////////////////////////////////////////////////

        /** 登录时无权限*/
        LOGIN_NO_AUTHORIZATION = 252,
        /** 访问目标不存在*/
        ACCESS_TARGET = 253,
        /** 访问目标重复*/
        ACCESS_TARGET_2 = 254,
        /** 不能添加目录(文件夹)为附件*/
        CAN_NOT_ADD_DIR_AS_ATTACHMENT = 255,
        ATTACHMENTS_REACH_MAX_SIZE = 256,
        ATTACHMENTS_REACH_MAX_COUNT = 257,
        ATTACHMENT_ALREADY_EXIST = 258,

        /// <summary>
        /// There is a gap after 258, so the values 259 to 299 are unused.
        /// </summary>
        OTHER = 300,
    };

    /// <summary>
    /// Implicit values run from 0 to 6. Each of Add, Update and Pull is followed by a matching
    /// Wait...CB state for the time between starting the action and receiving its callback. None is
    /// 0, so it is also the default value of an uninitialised field of this type.
    /// </summary>
    public enum OutlookNativeItemAction
    {
        Action_None,
        Action_Add,
        Action_WaitAddCB,
        Action_Update,
        Action_WaitUpdateCB,
        Action_Pull,
        Action_WaitPullCB,
    }

    public enum SearchContactExUnitType
    {
        /** 公共用户 */
        PERSONAL = 0,
        /** 公司 */
        ORGANIZATION = 1,
        /** 部门 */
        MAILGROUP = 2,
        /** 外域 */
        OTHER = 3
    };

    /// <summary>
    /// Implicit values run from 0 to 4. None is 0 and is therefore the default of an uninitialised
    /// field.
    /// </summary>
    public enum UpdateStatus
    {
        UpdateStatus_None,
        UpdateStatus_Start,
        UpdateStatus_Running,
        UpdateStatus_Completed,
        UpdateStatus_Error
    }

    /// <summary>
    /// Most delegates below take a single answer object named after the request or subscription it
    /// completes, matching the FunctionId entries above.
    /// </summary>
    public delegate void AddContactDelegate(AddContactAnswer answer);

    public delegate void AddContactsDelegate(AddContactsAnswer answer);

    public delegate void CalendarDelegate(CalendarSubscribeAnswer answer);

    public delegate void CalendarRefreshInFolderDelegate(
        CalendarRefreshInFolderAnswer answer);

    public delegate void CaptchaDelegate(CaptchaAnswer answer);

    public delegate void CheckUpdateDelegate(CheckUpdateAnswer answer);

    public delegate void CompanyNavdelegate(CompanyNavDataAnswer answer);

    public delegate void ContactDelegate(ContactSubscribeAnswer answer);

    /// <summary>
    /// Unlike the answer callbacks, this and the before-delete delegate receive the Outlook contact
    /// item itself.
    /// </summary>
    public delegate void ContactItemWrapperAfterWriteDelegate(
        Outlook.ContactItem contact);

    public delegate void ContactItemWrapperBeforeDeleteDelegate(
        Outlook.ContactItem contact);

    /// <summary>
    /// The only internal declaration among these public types; it has implicit values 0 to 2.
    /// </summary>
    internal enum ContactMemberItemType
    {
        Item_Contact,
        Item_Department,
        Item_Function
    }

    public delegate void ContactRefreshInFolderDelegate(
        ContactRefreshInFolderAnswer answer);

    public delegate void DeleteCalendarDelegate(DeleteCalendarAnswer answer);

    public delegate void DeleteContactDelegate(DeleteContactAnswer answer);

    public delegate void DepartmentClickEvent(object sender, EventArgs e);

    public delegate void DownloadCalendarICSDelegate(
        DownloadCalendarICSAnswer answer);

    public delegate void FeedbackDelegate(FeedbackAnswer answer);

    public delegate void FolderDelegate(FolderSubscribeAnswer answer);

    public delegate void FolderRefreshAllDelegate(FolderRefreshAllAnswer answer);

    public delegate void FullSyncNotificationDelegate(
        FullSyncNotificationSubAnswer answer);

    public delegate void GetAlterMailListDelegate(AlterMailListAnswer answer);

    public delegate void GetAvatarUrlDelegate(AvatarUrlAnswer answer);

    public delegate void GetCompanyContactDelegate(CompanyContactAnswer answer);

    public delegate void GetContactDisplayNameDelegate(MatchDisplayNameAnswer answer);

    public delegate void GetWriteInLogDelegate(WriteInLogAnswer answer);

    public delegate void InitSDKDelegate(InitAnswer answer);

    public delegate void LoginDelegate(LoginAnswer answer);

    /// <summary>
    /// Reports a pipe client failure as a bare integer code rather than an ErrorType value.
    /// </summary>
    public delegate void NamedPipeClientErrorHandler(int error);

    /// <summary>
    /// Delivers a received pipe message as a string, leaving any parsing to the handler.
    /// </summary>
    public delegate void NamedPipeMessageHandler(string namedPipeMessage);

    public delegate void OrganizationDelegate(OrganizationAnswer answer);

    public delegate void RunUpdateDelegate(UpdateAnswer answer);

    public delegate void SearchContactDelegate(SearchContactAnswer answer);

    public delegate void SearchContactExDelegate(SearchContactExAnswer answer);

    public delegate void UpdateCalendarICSDelegate(UpdateCalendarICSAnswer answer);

    public delegate void UpdateCompletedHandler();

    public delegate void UpdateContactDelegate(UpdateContactAnswer answer);

    public delegate void UpdateFolderDelegate(UpdateFolderAnswer answer);

    public delegate void UserSessionExpiredNotificationDelegate(
        UserSessionExpiredNotificationSubAnswer answer);

    public delegate void VerifyCaptchaDelegate(VerifyCaptchaAnswer answer);

    /// <summary>
    /// Identifies the closed wrapper only by its Guid.
    /// </summary>
    public delegate void WrapperClosedDelegate(Guid id);
}

/// <summary>
/// Values 1 to 5 are the Win32 CreateFile disposition constants and are meant to be passed one at a
/// time. Despite the Flags attribute, CREATE_NEW | CREATE_ALWAYS gives 3, which is OPEN_EXISTING.
/// </summary>
[Flags()]
public enum FileCreationDisposition : uint
{
    CREATE_NEW = 1,
    CREATE_ALWAYS = 2,
    OPEN_EXISTING = 3,
    OPEN_ALWAYS = 4,
    TRUNCATE_EXISTING = 5,
}

/// <summary>
/// The uint base type is needed because GENERIC_READ is 0x80000000, which exceeds int.MaxValue.
/// Read and write access combine to 0xC0000000.
/// </summary>
[Flags()]
public enum FileDesiredAccess : uint
{
    GENERIC_READ = 0x80000000,
    GENERIC_WRITE = 0x40000000,
    GENERIC_EXECUTE = 0x20000000,
    GENERIC_ALL = 0x10000000,
}

/// <summary>
/// Share bits combine; for example, READ | WRITE gives 3. Zero means no sharing, which blocks other
/// opens of the file while the handle is held.
/// </summary>
[Flags()]
public enum FileShareMode : uint
{
    Zero = 0x0,
    FILE_SHARE_DELETE = 0x00000004,
    FILE_SHARE_READ = 0x1,
    FILE_SHARE_WRITE = 0x2
}

/// <summary>
/// TYPE_BYTE, READMODE_BYTE and WAIT are all 0, so a zero value stands for all three at once. A
/// mode is built by ORing one choice from each pair. For example, TYPE_MESSAGE | READMODE_MESSAGE |
/// WAIT gives 0x6.
/// </summary>
public enum PipeMode : uint
{
    PIPE_TYPE_BYTE = 0x00000000,
    PIPE_TYPE_MESSAGE = 0x00000004,
    PIPE_READMODE_BYTE = 0x00000000,
    PIPE_READMODE_MESSAGE = 0x00000002,
    PIPE_WAIT = 0x00000000,
    PIPE_NOWAIT = 0x00000001,
}

/// <summary>
/// DUPLEX (3) equals INBOUND (1) | OUTBOUND (2), so both forms request two-way access.
/// </summary>
[Flags()]
public enum PipeOpenMode : uint
{
    PIPE_ACCESS_INBOUND = 1,
    PIPE_ACCESS_OUTBOUND = 2,
    PIPE_ACCESS_DUPLEX = 3,
}
