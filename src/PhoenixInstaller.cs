/*
 * Registers the game's managers with Zenject so that each resolves as one shared instance taken
 * from the gameCore prefab. Classes that use [Inject], such as GoogleSignIn, receive these
 * bindings.
 */
using UnityEngine;
using Zenject;

using CaldeZa;

public class PhoenixInstaller : MonoInstaller<PhoenixInstaller> {
	public GameObject gameCore;

    public override void InstallBindings()
    {
        Container.Bind<NetworkManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<AccountManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<GameManager>().FromPrefab(gameCore).AsSingle();
        // Requests for ISceneController are served by the SceneController component from the same
        // prefab.
        Container.Bind<ISceneController>().To<SceneController>().FromPrefab(gameCore).AsSingle();
        Container.Bind<AudioController>().FromPrefab(gameCore).AsSingle();
        Container.Bind<AdsManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<AnalyticsManager>().FromPrefab(gameCore).AsSingle();

        Container.Bind<GameInputController>().FromPrefab(gameCore).AsSingle();

        Container.Bind<PhoenixSDK>().FromPrefab(gameCore).AsSingle();
        
        Container.Bind<SaveManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<CloudSaveManager>().FromPrefab(gameCore).AsSingle();               
        Container.Bind<FacebookManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<WebviewManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<IAPManager>().FromPrefab(gameCore).AsSingle();
        Container.Bind<PushNotificationManager>().FromPrefab(gameCore).AsSingle();

        // Runs after every binding is registered and disables the GameInputController component on
        // the gameCore object itself.
        gameCore.GetComponent<GameInputController>().enabled = false;
    }
}
