/*
 * Keeps the store's product list as an editor asset and saves the purchase status of its
 * non-consumable products to an encrypted file on the device. Initialize must run first, because
 * it builds the save path under the persistent data folder and then loads any saved statuses onto
 * matching products. SetPurchaseStatus changes one product and then rewrites the whole file. The
 * file holds a JSON list of id and status pairs, AES-encrypted with the shared security helper and
 * written as one length-prefixed string, which LoadPurchases reads back in the same order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using System.IO;
using DalraVo.Security;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGIAPStoreCatalog", menuName = "DalraVo/TransportLayer/Create IAPStoreCatalog", order = 7)]
    public class IAPStoreCatalog : ScriptableObject
    {
        /// <summary>
        /// Products are looked up by id; if ids repeat, every lookup here acts on the first match
        /// only.
        /// </summary>
        public List<ProductInfo> productList;
        /// <summary>
        /// Set by Initialize, so SetPurchaseStatus called before that cannot write the file.
        /// </summary>
        private string savePath;
        /// <summary>
        /// Key passed to both the AES encrypt and decrypt calls; a file saved under a different key
        /// fails to decrypt, and loading then leaves statuses unchanged.
        /// </summary>
        private readonly string SecurityKey = "YOUR_PURCHASES_SECURITY_KEY";

        /// <summary>
        /// Initialize hex-encodes this name to form the file name, so renaming it means a file
        /// saved under the old name is no longer found.
        /// </summary>
        private string saveFileName = "PurcasedProducts";

        public void Initialize()
        {
            // For example, a name of "AB" becomes "4142.dat".
            string filename = HexStringEncode(saveFileName) + ".dat";
            savePath = Path.Combine(Path.Combine(Application.persistentDataPath, "DalraVo"), filename);
            LoadPurchases();
        }

        public ProductInfo GetProductInfo(string productId)
        {
            // Returns null when no product has the id.
            return productList.Find(x => x.id == productId);
        }


        /// <summary>
        /// Sets the purchase status of a product.
        /// </summary>
        /// <param name="productId">Product's ID</param>
        /// <param name="purchaseStatus">Product's new status</param>
        public void SetPurchaseStatus(string productId, PurchaseStatus purchaseStatus)
        {
            ProductInfo productInfo = productList.Find(x => x.id == productId);
            // Unknown ids are ignored and trigger no save.
            if (productInfo != null)
            {
                productInfo.purchaseStatus = purchaseStatus;
                // The bool returned by SavePurchases is not checked here, so the in-memory status
                // stays changed whatever the write outcome.
                SavePurchases();
            }
        }

        /// <summary>
        /// Saves the purchases to local.
        /// </summary>
        /// <returns>Returns true if saving operation is successful.</returns>
        private bool SavePurchases()
        {
            ProductPurchaseInfos purchaseInfos = new ProductPurchaseInfos();

            foreach (ProductInfo item in productList)
            {
                // Only non-consumables are written; other product types keep whatever status the
                // asset holds after a load.
                if (item.type == ProductType.NonConsumable)
                {
                    purchaseInfos.productInfos.Add(new ProductPurchaseInfo(item.id, item.purchaseStatus));
                }
            }

            FileStream fileStream = null;

            try
            {
                string directory = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                string json = JsonUtility.ToJson(purchaseInfos);
                string cryptJson = DalraVoSecurity.EncryptStringAES(json, SecurityKey);

                // FileMode.Create truncates any existing file, so each save replaces the whole
                // list.
                fileStream = File.Open(savePath, FileMode.Create);

                BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                // BinaryWriter.Write(string) prefixes the text with its length, and
                // BinaryReader.ReadString in LoadPurchases relies on that prefix.
                binaryWriter.Write(cryptJson);
                binaryWriter.Flush();

                fileStream.Close();

                return true;
            }
            catch (Exception e)
            {
                // Any exception from creating the folder through writing closes the stream if it
                // was opened and returns false instead of throwing.
                if (fileStream != null)
                {
                    fileStream.Close();
                }

                return false;
            }
        }

        /// <summary>
        /// Loads the purchases from local.
        /// </summary>
        private void LoadPurchases()
        {
            // A missing file is only logged, and every product keeps its asset status.
            if (File.Exists(savePath))
            {
                ProductPurchaseInfos purchaseInfos = null;

                FileStream fileStream = null;

                try
                {
                    fileStream = File.Open(savePath, FileMode.Open);

                    BinaryReader binaryReader = new BinaryReader(fileStream);
                    string cryptJson = binaryReader.ReadString();

                    // Decryption and JSON errors are caught separately, so a corrupt file is
                    // logged, the stream still closes, and purchaseInfos stays null so no status
                    // changes.
                    try
                    {
                        string plainJson = DalraVoSecurity.DecryptStringAES(cryptJson, SecurityKey);
                        purchaseInfos = JsonUtility.FromJson<ProductPurchaseInfos>(plainJson);
                    }
                    catch (Exception e)
                    {
                        Debug.LogFormat("IAPStoreCatalog - error while loading: {0}", e.Message);
                    }

                    fileStream.Close();

                    if (purchaseInfos != null)
                    {
                        // Saved ids that no longer appear in productList are skipped.
                        foreach (ProductPurchaseInfo item in purchaseInfos.productInfos)
                        {
                            ProductInfo productInfo = productList.Find(x => x.id == item.id);
                            if (productInfo != null)
                            {
                                productInfo.purchaseStatus = item.purchaseStatus;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Open or read failures, such as a truncated length prefix, are logged and
                    // return with statuses unchanged.
                    Debug.LogFormat("IAPStoreCatalog - error while loading - open file: {0}", e.Message);

                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }

                    return;
                }
            }
            else
            {
                Debug.Log("IAPStoreCatalog - file couldn't find");
            }
        }

        // String encoder to convert save file name to a hex decimal string
        private string HexStringEncode(string plainText)
        {
            var plaintextBytes = System.Text.Encoding.Default.GetBytes(plainText);
            // Each byte becomes two uppercase hex digits joined by dashes, and the next line
            // strips the dashes.
            string hashString = BitConverter.ToString(plaintextBytes);
            hashString = hashString.Replace("-", String.Empty);
            return hashString;
        }


        /// <summary>
        /// A wrapper object is needed because JsonUtility cannot serialize a bare list as the
        /// top-level value.
        /// </summary>
        [Serializable]
        private class ProductPurchaseInfos
        {
            public List<ProductPurchaseInfo> productInfos;

            public ProductPurchaseInfos()
            {
                this.productInfos = new List<ProductPurchaseInfo>();
            }
        }

        /// <summary>
        /// One saved entry; its id links it back to a ProductInfo on load.
        /// </summary>
        [Serializable]
        private class ProductPurchaseInfo
        {
            public string id;
            public PurchaseStatus purchaseStatus;

            public ProductPurchaseInfo(string id, PurchaseStatus purchaseStatus)
            {
                this.id = id;
                this.purchaseStatus = purchaseStatus;
            }
        }
    }
}
