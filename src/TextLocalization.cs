/*
 * Holds every text the game shows, each defaulting to a Russian literal in its field initializer,
 * and converts the whole set to and from JSON through Json.NET. Each public field maps to one JSON
 * key spelled exactly like the field name. DeserializeText builds a fresh object, so the
 * initializers run first and the JSON then overwrites only the fields whose keys it contains. With
 * Json.NET's default settings, any key a file omits keeps its Russian default, and keys the class
 * lacks are ignored.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class TextLocalization
{
    /// <summary>
    /// Renaming a field changes its JSON key. Existing localization files then no longer reach it,
    /// and Json.NET by default ignores their old key, so the Russian default shows instead and no
    /// error is raised.
    /// </summary>
    public string loadingScene_loadingText = "Загрузка...";
    public string loadingScene_SceneLoadingText = "Загрузка сцены";
    public string loadingScene_AlbumLevelLoadingText = "Загрузка уровней...";
    public string loadingScene_AlbumImageLoadingText = "Загрузка изображений...";
    public string loadingScene_GameLevelLoadingText = "Загрузка уровня...";
    public string loadingScene_WorldMapCityLoadingText = "Начало загрузки городов...";
    public string loadingScene_WorldMapMapLoadingText = "Загрузка карты";

    /// <summary>
    /// The declared length of 18 must equal the number of listed entries or the compiler rejects
    /// the initializer, so adding or removing a tip means changing both. On deserialization a JSON
    /// array replaces this array as a whole and may hold a different count, so code that picks a
    /// tip should bound its index by Length rather than by 18.
    /// </summary>
    public string[] loadingTextsArray = new string[18]
        {
            "Наши программисты отправляются в тур сфотографировать самые красивые места планеты",
            "Сисадмин вычисляет вас по айпи, чтобы подарить вам цветы",
            "Прокладываем наилучший маршрут между городами",
            "Ищем потерявшегося котёнка",
            "В нашем магазине всегда полно вкусняшек",
            "Подождите, мы пьем чай",
            "Zzz",
            "Нет ничего лучше, чем поспать в дороге",
            "Заснуть в дороге, это как телепорт - закрыл глаза в одном месте, а открыл в другом",
            "Пока ты спишь - враг бьет твои рекорды",
            "Прямо сейчас по тебе скучает маленький пингвинёнок",
            "Зима близко",
            "Зачем лететь в отпуск, если есть Puzzland?",
            "Если пройти всю игру - покажут мультик",
            "Какая разница, босиком ты или в дорогих кроссовках, если ты в Париже?",
            "Безопаснее всего путешествовать на самолете или поезде",
            "Каждый положительный отзыв улучшает наше самочуствие",
            "Осторожно! Собирание паззлов вызывает привыкание и повышает интеллект"
        };

    public string fileManager_imageDownLoadingText = "Загрузка изображения";
    public string fileManager_imageDownLoadingBegin = "Начало загрузки изображений с сервера";
    public string fileManager_imageDownLoadedText = "Изображение загружено";


    public string exitModal_header = "Выход";
    public string exitModal_leaveGame = "Покинуть игру?";
    public string exitModal_leaveGameLevel = "Покинуть уровень?";
    public string exitModal_leaveAlbum = "Выйти на карту мира?";
    public string exitModal_stayText = "Нет";
    public string exitModal_leaveText = "Да";

    public string dailyModal_header = "Ежедневная награда";
    public string dailyModal_mainText = "Возвращайтесь завтра для получения награды";
    public string dailyModal_megaPackText = "Мега пак";
    public string dailyModal_claimText = "Получить";

    public string firstWinBonusModal_header = "Бонус за 1ю победу";
    public string firstWinBonusModal_mainText = "Потому что Вы заслужили его";
    public string firstWinBonusModal_claimText = "Получить!";
    public string firstWinBonusModal_catchText = "Словить!";

    /// <summary>
    /// Yes, No and similar button words repeat across several groups (commonModal, exitModal,
    /// loseModal) as separate fields. A translation can word each modal differently, and changing
    /// one default leaves the others untouched.
    /// </summary>
    public string commonModal_close = "Закрыть";
    public string commonModal_tryAgain = "Повторить";
    public string commonModal_buyFood = "Купить";
    public string commonModal_yes = "Да";
    public string commonModal_no = "Нет";
    public string commonModal_start = "Начать";

    public string winModal_header = "Победа!";
    public string winModal_getX2Text = "Получить";
    public string winModal_newCityOpenText = "У вас открылись новые города!";
    public string winModal_didYouKnowText = "Знаете ли Вы?";

    public string loseModal_header = "Вы проиграли";
    /// <summary>
    /// continueText1 and continueText2 are fragments, and continueText2 is a single connecting
    /// word, so each piece reads correctly only beside the other.
    /// </summary>
    public string loseModal_continueText1 = "Не упустите свой шанс выиграть";
    public string loseModal_continueText2 = "и";
    public string loseModal_continueButtonText = "Продолжить";
    public string loseModal_tryAgainText = "Или попробовать еще раз";
    public string loseModal_YesText = "Да";
    public string loseModal_NoText = "Нет";

    public string errorModal_header = "Ошибка!";

    public string infoModal_header = "Информация";

    public string travelModal_mainText = "Выбери свой путь";
    public string travelModal_buyTicket = "Купить билет";
    public string travelModal_autostop = "Автостоп";
    public string travelModal_drive = "Укатить";
    public string travelModal_startDrive = "Начать путешествие автомобилем?";

    /// <summary>
    /// This has the same default as travelModal_mainText but is a separate key, so a translation
    /// file must set both for the two modals to match.
    /// </summary>
    public string transportModal_mainText = "Выбери свой путь";

    public string arrivalModal_header = "Прибытие";
    public string arrivalModal_visit = "Войти";

    public string visitModal_header = "Войти в город";
    public string visitModal_visit = "Войти";

    public string departureModal_header = "Отправиться в город";
    public string departureModal_visit = "Отправиться";

    public string tiredModal_header = "Усталость";
    /// <summary>
    /// The \r\n escape splits the text into two lines, and the second line ends in a colon. JSON
    /// stores it as the escape sequence, so a translation needs its own line break to keep that
    /// layout.
    /// </summary>
    public string tiredModal_mainText = "Недостаточно энергии.\r\nДо восполнения:";
    public string tiredModal_buyFood = "Поесть";
    public string tiredModal_goAsleep = "Ждать";

    public string storeModal_header = "Puzzland магазин";
    public string storeModal_buy = "КУПИТЬ";

    public string shareModal_InCity_header = "Супер!";
    public string shareModal_InCity_bodyText = "Ты - лучше всех в городе! Похвастайся перед друзьями и получи награду.";
    public string shareModal_InLevel_header = "Супер!";
    public string shareModal_InLevel_bodyText = "Ты - лучше всех в уровне! Похвастайся перед друзьями и получи награду.";
    public string shareModal_button = "Поделиться";

    public string profileModal_nameText = "Имя";
    /// <summary>
    /// The default ends with a space, so text joined directly after it stays separated. A
    /// translation that drops the space runs the words together.
    /// </summary>
    public string profileModal_loadFromFacebook = "Загрузить профиль с ";
    public string profileModal_close = "Сохранить";

    public string worldMap_skipButtonHeader = "Пропустить";
    public string worldMap_skipButtonAutostopHeader = "Ускориться";

    /// <summary>
    /// The \" escapes put literal quote marks around each mode name. Json.NET writes them back as
    /// \" inside the JSON string, so they survive a round trip.
    /// </summary>
    public string levelType_rotate = "режим \"Спиннер\"";
    public string levelType_switch = "режим \"Замены\"";
    public string levelType_slide = "режим \"Пятнашки\"";
    public string levelType_classic_without_rotate = "режим \"Пазл без поворота\"";
    public string levelType_classic = "режим \"Пазл с поворотом\"";

    public string info_notEnoughCoins = "Недостаточно Пазлкойнов";
    public string info_notEnoughGems = "Недостаточно Пазлгемов";
    public string info_notEnoughStars = "Недостаточно звезд";
    public string info_areYouSure = "Вы уверены что хотите выйти? Весь Ваш прогресс будет потерян";
    public string info_imageSave = "Картинка сохранена в галерею";
    public string info_AutostopHeader = "Автостоп";
    public string info_Autostop = "Длительность путешествия";
    /// <summary>
    /// These two fields hold only the messages. The checks that decide when to show them are not
    /// part of this class.
    /// </summary>
    public string info_UserNameLessThen3 = "Имя пользователя должно быть больше 3х символов";
    public string info_UserNameCannotHaveWhiteSpace = "Имя пользователя не должно состоять только из пробелов";
    public string info_NoNetworkConnection = "Ошибка соединения с Интернетом";
    public string info_FindNetworkAndTryConnection = "Ошибка соединения с Интернетом. Найдите стабильное соединение и попробуйте еще раз";
    public string info_PatchNoteHeader = "Обновление";

    public string rate_doYouWantToRateApp = "Хотите оценить наше приложение?";
    public string rate_rateApp = "Как бы вы оценили Puzzland?";
    public string rate_leaveReview = "Помогите нам улучшить игру:";
    public string rate_sendButton = "Отправить";

    public string cityReadyTitle = "PuzzLand";
    public string cityReadyBody = "Вы прибыли в город!";

    /// <summary>
    /// These two fields are internal, and Json.NET with default settings reads and writes only
    /// public members. SerializeText then leaves them out, DeserializeText never sets them, and
    /// they keep these Russian defaults whatever the localization file contains.
    /// </summary>
    internal string energyRestoredTitle = "PuzzLand";
    internal string energyRestored = "У вас восстановилась жизулька!";

    public string error_userNameIsAlreadyTaken = "Данное имя пользователя уже занято";

    public string other_2days = "2 дня";

    /// <summary>
    /// TutorString numbers are names, not positions. Numbers 2, 6 and 7 have no field, 22 is
    /// declared between 23 and 24, and 11 and 13, 12 and 14, and 42 and 43 each share a default.
    /// JSON matches by name, so gaps and declaration order do not affect loading.
    /// </summary>
    public string TutorString_this = "Это -";
    public string TutorString_0 = "Приветствую тебя в Пазленде! Нажми сюда, чтобы найти себя на карте мира.";
    public string TutorString_1 = "Чтобы войти в Пазленд, жми на значок.";
    public string TutorString_3 = "Нажмите кнопку входа в город.";
    public string TutorString_4 = "Отлично! В списке уровней ты можешь увидеть изображения различных интересностей нашего города.";
    public string TutorString_5 = "Кстати, как тебя зовут?";
    public string TutorString_8 = "При запуске уровня тратится одна единица энергии.";
    public string TutorString_9 = "На уровень дается определенное количество ходов, за которое его необходимо пройти.";
    public string TutorString_10 = "Чтобы собрать картинку, необходимо крутить (вращать) ее фрагменты, выставляя их в правильное положение.";
    public string TutorString_11 = "Нажми дважды на этот фрагмент.";
    public string TutorString_12 = "Нажми на этот фрагмент.";
    public string TutorString_13 = "Нажми дважды на этот фрагмент.";
    public string TutorString_14 = "Нажми на этот фрагмент.";
    public string TutorString_15 = "Чтобы увидеть целиком картинку, держи палец тут.";
    public string TutorString_16 = "Великолепно! За победу ты получаешь кучу плюшек!";
    public string TutorString_17 = "Благодаря победе ты открыл секретную информацию об этом уровне. Нажми сюда, чтобы узнать ее.";
    public string TutorString_18 = "А теперь жми сюда, и переходи к следующей головоломке.";
    public string TutorString_19 = "Ничего страшного, добавь себе еще ходов!";
    public string TutorString_20 = "Эта головоломка похожа на пятнашки. Фрагменты картинки можно перемещать только в сторону пустой ячейки.";
    public string TutorString_21 = "Перемести этот фрагмент на пустое поле рядом с ним.";
    public string TutorString_23 = "Отлично! Теперь перемести следующий фрагмент.";
    public string TutorString_22 = "У тебя есть возможность загрузить аватарку с Facebook либо вручную с android";
    public string TutorString_24 = "Молодец! Продолжай передвигать фрагменты.";
    public string TutorString_25 = "Давай отправимся в путешествие!";
    public string TutorString_26 = "Необходимо менять фрагменты местами до тех пор, пока не выставишь их в нужное положение!";
    public string TutorString_27 = "Давай посмотрим новые города.";
    public string TutorString_28 = "Чудесно! Продолжай в том же духе!";
    public string TutorString_29 = "Возьми этот фрагмент, и перетащи его на нужное место.";
    public string TutorString_30 = "Именно так! Попробуй перетащить еще один фрагмент.";
    public string TutorString_31 = "Продолжай класть фрагменты на поле до тех пор, пока не соберешь картинку целиком. У тебя все получится!";
    public string TutorString_32 = "Возьми этот фрагмент и положи его на поле.";
    public string TutorString_33 = "А теперь поверни его!";
    public string TutorString_34 = "Ничего себе! Продолжай в том же духе!";
    public string TutorString_35 = "Теперь выбери покупку билетов.";
    public string TutorString_36 = "Выбери самолет и отправляйся в путешествие.";
    public string TutorString_37 = "Ого, как долго нам лететь. Нажми сюда, чтобы пропустить ожидание и поспать в дороге.";
    public string TutorString_38 = "Теперь ты готов. Удачи!";
    public string TutorString_39 = "Ты можешь посмотреть видеоролик, чтобы увеличить свою награду за прохождение.";
    public string TutorString_40 = "Попробуй поменять местами эти два фрагмента.";
    public string TutorString_41 = "А сейчас давай попробуем сыграть в следующий режим.";
    public string TutorString_42 = "Давай попробуем другие виды головоломок.";
    public string TutorString_43 = "Давай попробуем другие виды головоломок.";
    public string TutorString_44 = "Давай познакомимся с последним видом головоломок.";
    public string TutorString_45 = "Как тебя зовут?";

    public string tutorialHeader = "Обучение";


    public string cannotMoveToPuzzland = "Выбери другой город";


    public string askSkipTutor = "Начать обучение?";
    public string askSkipTutorStartButton = "Начать";
    public string askSkipTutorSkipButton = "Пропустить";

    public string promoButton_skipTutor = "Пропустить обучение";
    public string promoButton_freePuzzle = "Бесплатный пазл";
    public string promoButton_Promo = "Промо";

    /// <summary>
    /// Every Stock title has the same default, yet each day count keeps its own title field, so a
    /// translation can give each offer a different heading.
    /// </summary>
    public string Stock_1_DaysTitle = "Акция!";
    public string Stock_1_Days = "Вас не было 1 день в игре";

    public string Stock_3_DaysTitle = "Акция!";
    public string Stock_3_Days = "Вас не было 3 дня в игре";

    public string Stock_5_DaysTitle = "Акция!";
    public string Stock_5_Days = "Вас не было 5 дней в игре";

    public string Stock_7_DaysTitle = "Акция!";
    public string Stock_7_Days = "Вас не было 7 дней в игре";

    public string Stock_30_DaysTitle = "Акция!";
    public string Stock_30_Days = "Вас не было 30 дней в игре";

    public string Market_FUUU_ERROR = "Критическая ошибка! Пожалуйста, обратитесь в техподдержку!";
    public string Market_ERROR_OK = "Ок";

    public string album_topUserHeader = "ТОП";

    public string googleVoteThanks = "Спасибо за отзыв!";

    public string invalidGameVersion_UpdateButton = "Обновиться";
    public string invalidGameVersion_WindowText = "Ваша версия игры не актуальна. Обновитесь, пожалуйста.";

    /// <summary>
    /// Share reads these fields. Its Facebook feed shares pass share_Caption with share_Body_Level
    /// or share_Body_City, and its shares to other apps send the body text followed by a tracking
    /// link on a new line.
    /// </summary>
    public string share_Caption = "Сможешь выиграть билет в Европу?";
    public string share_Body_Level = "Никто в мире не может пройти этот уровень лучше меня! А ты сможешь побить мой рекорд?";
    public string share_Body_City = "Я стал одним из лучших игроков в мире! Спорим, ты не сможешь побить мой рекорд и выиграть путешествие в Европу?";

    public string serverErrorMessege = "Ошибка на сервере";

    /// <summary>
    /// With default settings Json.NET writes one unindented object holding every public field,
    /// including fields set to null, and writes the tips as a JSON array. A null argument yields
    /// the text null, which DeserializeText turns back into null.
    /// </summary>
    public static string SerializeText(TextLocalization localizationObject)
    {
        return JsonConvert.SerializeObject(localizationObject);
    }

    /// <summary>
    /// Malformed text throws a JsonReaderException instead of returning null, and a value of the
    /// wrong shape, such as a string where the tips array belongs, throws as well. The JSON literal
    /// null returns null, so a caller loading a file should handle both cases before using the
    /// result.
    /// </summary>
    public static TextLocalization DeserializeText(string localizationJsonObject)
    {
        return JsonConvert.DeserializeObject<TextLocalization>(localizationJsonObject);
    }
}
