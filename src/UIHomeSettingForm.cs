/*
 * Lets the user pick a home background and a pet from owned goods and saves the choice to the
 * server. OnOpen requests the user package, and OnUserPackage splits the goods into backgrounds
 * and pets. It builds one clickable item per good in its container and preselects the goods that
 * match the account's current images. Item clicks go to OnGoodsClick, which updates itemBg or
 * itemPet and the preview. Confirm sends both goods ids, and on success OnUserUpdateinfo copies
 * the chosen images into the account and broadcasts a settings event.
 */
using PridaVia;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIHomeSettingForm : UIFormBase, ILoadSprite
{
    [SerializeField]
    private Text TxtHomeSettingTitle;

    [SerializeField]
    private Text TxtHomeSettingPet;

    [SerializeField]
    private Text TxtHomeSettingBg;

    [SerializeField]
    private Button BtnConfirm;

    [SerializeField]
    private Image ImgBg;

    [SerializeField]
    private Transform ContainerBg;

    [SerializeField]
    private Transform ContainerPet;

    [SerializeField]
    private GameObject[] GameObjPets;

    /// <summary>
    /// Filtered goods lists, kept only until their item rows are built and then cleared.
    /// </summary>
    private List<RetUserPackageProto.GoodsItem> lstBg;
    private List<RetUserPackageProto.GoodsItem> lstPet;
    /// <summary>
    /// Current selections, set from the package when a good's image equals the account's, or by a
    /// click.
    /// </summary>
    RetUserPackageProto.GoodsItem itemBg;
    RetUserPackageProto.GoodsItem itemPet;


    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        // Drops the inspector references and empties the goods lists when the form is destroyed.
        ImgBg = null;
        ContainerBg = null;
        ContainerPet = null;
        if (lstBg != null)
        {
            lstBg.Clear();
        }
        if (lstPet != null)
        {
            lstPet.Clear();
        }
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        TxtHomeSettingTitle.SetText(GameEntry.Localization.GetString("HomeSetting.Title"));
        TxtHomeSettingPet.SetText(GameEntry.Localization.GetString("HomeSetting.Pet"));
        TxtHomeSettingBg.SetText(GameEntry.Localization.GetString("HomeSetting.Bg"));
        // The confirm label is set only when the button has a Text child.
        Text textBtnConfirm = BtnConfirm.GetComponentInChildren<Text>();
        if (textBtnConfirm != null)
        {
            textBtnConfirm.text = GameEntry.Localization.GetString("Dialog.Confirm");
        }
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        GameEntry.Http.SendProto(new UserPackageProto { }, OnUserPackage);
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        if (go.name == "BtnConfirm")
        {
            // Sends an update only when the background or pet differs from the account. itemBg and
            // itemPet stay empty (no goodsImg) until the package loads with a match or the user
            // clicks an item, and until then Confirm does nothing.
            if (itemBg.goodsImg == null || itemPet.goodsImg == null)
            {
                return;
            }
            // The update is skipped when both images already equal the account's; changing either
            // one sends both ids.
            if (!GameEntry.Data.User.AccountEntity.ImgBg.Equals(itemBg.goodsImg) || !GameEntry.Data.User.AccountEntity.ImgPet.Equals(itemPet.goodsImg))
            {
                GameEntry.Http.SendProto(new UserUpdateinfoProto { UserId = GameEntry.Data.User.AccountId, BgId = itemBg.goodsId, PetId = itemPet.goodsId }, OnUserUpdateinfo);
            }
        }
    }


    private void OnUserPackage(HttpCallBackArgs args)
    {
        args.Pass((string value) =>
        {
            RetUserPackageProto.GetEntity(value, (RetUserPackageProto proto) =>
            {
                // A package with no goods leaves the containers and selections as they were.
                if (proto.goodsCount > 0)
                {
                    // Goods of other types are ignored. Each kind is rebuilt only when it has at
                    // least one entry; otherwise its container keeps its old items.
                    lstBg = proto.goodsList.Where(p => p.goodsType == ShopType.HomeBG).ToList();
                    lstPet = proto.goodsList.Where(p => p.goodsType == ShopType.Spirit).ToList();
                    if (lstBg.Count > 0)
                    {
                        RemoveAllChild(ContainerBg);
                        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIBgItem", (GameObject go) =>
                        {
                            if (go == null)
                            {
                                GameEntry.LogError("item UIBgItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                return;
                            }
                            for (int i = 0; i < lstBg.Count; i++)
                            {
                                GameObject itemgo = Instantiate(go);
                                itemgo.transform.SetParent(ContainerBg);
                                itemgo.transform.localScale = Vector3.one;
                                // Every item reports clicks to OnGoodsClick, which tells
                                // backgrounds from pets by goodsType.
                                itemgo.GetComponent<UIGoodsItem>().Init(lstBg[i], OnGoodsClick);
                                // The owned background whose image matches the account's becomes
                                // the selection and is shown in the preview image.
                                if (lstBg[i].goodsImg.Equals(GameEntry.Data.User.AccountEntity.ImgBg))
                                {
                                    itemBg = lstBg[i];
                                    this.LoadSprite(ImgBg, GameEntry.Data.User.AccountEntity.ImgBg, StretchType.None);
                                }

                            }
                            // Cleared once the rows are built, since the list is not read again; a
                            // failed prefab load returns before this and leaves the list filled.
                            lstBg.Clear();
                        });
                    }
                    if (lstPet.Count > 0)
                    {
                        RemoveAllChild(ContainerPet);
                        GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.UIItem, "UIPetItem", (GameObject go) =>
                        {
                            if (go == null)
                            {
                                GameEntry.LogError("item UIPetItem " + GameEntry.Localization.GetString("GameList.NotExist"));
                                return;
                            }
                            for (int i = 0; i < lstPet.Count; i++)
                            {
                                GameObject itemgo = Instantiate(go);
                                itemgo.transform.SetParent(ContainerPet);
                                itemgo.transform.localScale = Vector3.one;
                                itemgo.GetComponent<UIGoodsItem>().Init(lstPet[i], OnGoodsClick);
                                // The same matching for pets; UpdateSpirit then shows the pet
                                // object at this item's index.
                                if (lstPet[i].goodsImg.Equals(GameEntry.Data.User.AccountEntity.ImgPet))
                                {
                                    itemPet = lstPet[i];
                                    UpdateSpirit();
                                }
                            }
                            lstPet.Clear();
                        });
                    }
                }
            });
        });
    }

    private void OnGoodsClick(RetUserPackageProto.GoodsItem item)
    {
        // A click on goods of any other type changes nothing.
        switch (item.goodsType)
        {
            case ShopType.Spirit:
                {
                    itemPet = item;
                    UpdateSpirit();
                    break;
                }
            case ShopType.HomeBG:
                {
                    itemBg = item;
                    this.LoadSprite(ImgBg, item.goodsImg, StretchType.None);
                    break;
                }
        }
    }

    /// <summary>
    /// Shows only the pet object whose array index equals the selected goodsIndex and hides the
    /// rest, so an index outside the array hides them all. For example, goodsIndex 2 with four
    /// objects activates only the third.
    /// </summary>
    private void UpdateSpirit()
    {
        for (int i = 0; i < GameObjPets.Length; i++)
        {
            if (i == itemPet.goodsIndex)
            {
                GameObjPets[i].SetActive(true);
            }
            else
            {
                GameObjPets[i].SetActive(false);
            }
        }
    }

    private void OnUserUpdateinfo(HttpCallBackArgs args)
    {
        args.Pass((string value) =>
        {
            RetUserUpdateinfoProto.GetEntity(value, (RetUserUpdateinfoProto proto) =>
            {
                // MsgCode 0 is treated as success; any other code is shown through the system-code
                // tip.
                if (proto.MsgCode == 0)
                {
                    // The account keeps the chosen images, so a later Confirm with the same items
                    // sends nothing.
                    GameEntry.Data.User.AccountEntity.ImgBg = itemBg.goodsImg;
                    GameEntry.Data.User.AccountEntity.ImgPet = itemPet.goodsImg; 


                    // Listeners get the background and pet goods ids, in that order, in a pooled
                    // BaseParams.
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.UserSettingSuccess, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(itemBg.goodsId, itemPet.goodsId));
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("HomeSetting.ReplaceSuccess"), 1f);
                }
                else
                {
                    GameEntry.UI.OpenTipFormBySysCode(proto.MsgCode);
                }
            });
        });
    }

}
